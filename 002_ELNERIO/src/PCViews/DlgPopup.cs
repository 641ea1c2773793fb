/*
 * Builds a small tool window in code, with an icon and a message label, and shows it modeless. A
 * WinForms timer then closes it, so the caller never waits.
 */
using System.Drawing;
using System.Windows.Forms;
using TELRINEX.Common.Logs;

namespace PCViews
{
    /// <summary>
    /// A small message window that closes itself after the given time.
    /// </summary>
    public class DlgPopup : FrmBase
    {
        public static readonly Icon ICON_WARNING = SystemIcons.Warning;

        public static readonly Icon ICON_ERROR = SystemIcons.Error;

        private DlgPopup(Icon icon, string message, int closeAfter)
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Text = "ObleRa";
            Size = new Size(360, 120);
            Controls.Add(new PictureBox { Image = icon.ToBitmap(), Location = new Point(12, 12), Size = new Size(32, 32) });
            Controls.Add(new Label { Name = "lbMessage", Text = message, Location = new Point(56, 12), Size = new Size(280, 60) });
            // The Forms timer ticks on the UI thread, so Close runs there. closeAfter must be
            // positive, as Interval rejects zero or less.
            Timer timer = new Timer { Interval = closeAfter };
            timer.Tick += (sender, e) =>
            {
                // Stopping the timer first means the popup is closed only once.
                timer.Stop();
                Close();
            };
            timer.Start();
        }

        /// <summary>
        /// Shows the message for closeAfter milliseconds, offset pixels above the usual place.
        /// </summary>
        public static void ShowPopup(Icon icon, string message, int closeAfter, int offset = 0)
        {
            Log.WriteAsync("Popup: " + message);
            DlgPopup popup = new DlgPopup(icon, message, closeAfter);
            popup.Show();
            // Top is moved after Show, because CenterScreen applies its position on showing. For
            // example, an offset equal to the popup's height of 120 stacks it just above a popup
            // at the normal place.
            popup.Top -= offset;
        }
    }
}
