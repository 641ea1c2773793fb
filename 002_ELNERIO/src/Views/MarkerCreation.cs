/*
 * Opens a marker list window that subscribes to the listener's point-picked event on Load and
 * unsubscribes on FormClosing, so picks create markers only while the window is open.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ELNERIO.Clss;
using PCViews;
using TELRINEX.Common.Interface;

namespace ELNERIO.Views
{
    /// <summary>
    /// While open, every point picked in the viewer becomes a point marker.
    /// </summary>
    public class MarkerCreation : FrmBase
    {
        private readonly ListBox lbMarkers = new ListBox { Name = "lbMarkers", Location = new Point(12, 12), Size = new Size(320, 100) };

        public MarkerCreation()
        {
            Text = "Markers";
            ClientSize = new Size(344, 160);
            Button btnClose = new Button { Name = "btnClose", Text = "Close", Location = new Point(257, 124), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { lbMarkers, btnClose });
            AcceptButton = btnClose;
            Load += (sender, e) =>
            {
                // Set before the handler is attached, so the listener already has this form as its
                // synchronizing object when the first pick arrives.
                InterfaceListener.SynchronizingObject = this;
                InterfaceListener.OnPointPicked += InterfaceListener_OnPointPicked;
            };
            FormClosing += (sender, e) => InterfaceListener.OnPointPicked -= InterfaceListener_OnPointPicked;
        }

        /// <summary>
        /// Each pick makes one marker from that single point, and the element is ignored. A failed
        /// creation is still listed, with " not created" appended.
        /// </summary>
        private void InterfaceListener_OnPointPicked(string point, LSEElement element)
        {
            bool created = UtilsBricsCAD.CreateMarker(new List<string> { point });
            lbMarkers.Items.Add(point + (created ? "" : " not created"));
        }
    }
}
