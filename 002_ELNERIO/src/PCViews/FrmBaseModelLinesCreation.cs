/*
 * Collects points picked in the viewer, one InterfaceListener event at a time, and hands them to
 * overridable methods once a line or triangle has enough. The base methods do nothing and report
 * that no line was created. The listener is hooked on Load and unhooked on FormClosing.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TELRINEX.Common.Interface;
using TELRINEX.Common.Logs;

namespace PCViews
{
    /// <summary>
    /// Model lines from points picked in the viewer: two picks make a line, or three a closed
    /// triangle. The drawing side is left to the derived dialog.
    /// </summary>
    public class FrmBaseModelLinesCreation : FrmBase
    {
        /// <summary>
        /// Only stored here; this class never reads it.
        /// </summary>
        public FrmBasePlaneSelection.PlaneMode PlaneMode { get; set; } = FrmBasePlaneSelection.PlaneMode.NO_PLANE;

        private readonly ComboBox cboLineTypes = new ComboBox { Name = "cboLineTypes", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 12), Size = new Size(240, 21) };

        private readonly RadioButton rbTwoPoints = new RadioButton { Name = "rbTwoPoints", Text = "Line (2 points)", Location = new Point(12, 44), AutoSize = true, Checked = true };

        private readonly RadioButton rbThreePoints = new RadioButton { Name = "rbThreePoints", Text = "Triangle (3 points)", Location = new Point(140, 44), AutoSize = true };

        private readonly ListBox lbPoints = new ListBox { Name = "lbPoints", Location = new Point(12, 72), Size = new Size(320, 80) };

        /// <summary>
        /// Points waiting for the current shape. The list is cleared after each attempt, whether or
        /// not a line was created.
        /// </summary>
        private readonly List<string> points = new List<string>();

        public FrmBaseModelLinesCreation()
        {
            Text = "Model lines";
            ClientSize = new Size(344, 200);
            Button btnSetLineType = new Button { Name = "btnSetLineType", Text = "Line type...", Location = new Point(258, 11) };
            btnSetLineType.Click += (sender, e) => SetLineType();
            Button btnClose = new Button { Name = "btnClose", Text = "Close", Location = new Point(257, 164), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { cboLineTypes, btnSetLineType, rbTwoPoints, rbThreePoints, lbPoints, btnClose });
            AcceptButton = btnClose;
            Load += (sender, e) =>
            {
                LoadLineTypes(cboLineTypes);
                // Makes InterfaceListener invoke its events on this form's UI thread, since the
                // file watcher raises them on other threads.
                InterfaceListener.SynchronizingObject = this;
                InterfaceListener.OnPointPicked += InterfaceListener_OnPointPicked;
            };
            // Unhooking keeps picks from reaching a closed dialog. SynchronizingObject still
            // points at this form, but InterfaceListener's Raise drops it once the form's handle
            // is gone.
            FormClosing += (sender, e) => InterfaceListener.OnPointPicked -= InterfaceListener_OnPointPicked;
        }

        private void InterfaceListener_OnPointPicked(string point, LSEElement element)
        {
            points.Add(point);
            lbPoints.Items.Add(point);
            // The mode is read on each pick, so switching mid-shape changes the count. Example:
            // with two points held in Triangle mode, switching to Line makes the next pick send
            // all three points to CreateModelLine.
            int needed = rbThreePoints.Checked ? 3 : 2;
            if (points.Count < needed) return;
            bool created = needed == 3 ? CreateModelLineBy3Point(points) : CreateModelLine(points);
            Log.WriteAsync("Model line from " + needed + " points created: " + created);
            lbPoints.Items.Add(created ? "Created" : "Not created");
            points.Clear();
        }

        protected virtual void LoadLineTypes(ComboBox cboLineTypes)
        {
        }

        protected virtual void SetLineType()
        {
        }

        /// <summary>
        /// Returns whether a line was made. The result is only logged and added to the list as
        /// text.
        /// </summary>
        protected virtual bool CreateModelLine(List<string> lstPoints)
        {
            return false;
        }

        protected virtual bool CreateModelLineBy3Point(List<string> lstPoints)
        {
            return false;
        }
    }
}
