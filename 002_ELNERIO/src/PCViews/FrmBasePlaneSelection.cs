/*
 * A modal choice between two plane modes. OK and Cancel set DialogResult through their buttons,
 * Enter and Escape trigger them, and GetSelectedMode reads the radio buttons afterwards.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PCViews
{
    /// <summary>
    /// Asks on which plane the model lines are drawn: as picked, or projected on a face that is
    /// selected next.
    /// </summary>
    public class FrmBasePlaneSelection : FrmBase
    {
        public enum PlaneMode
        {
            NO_PLANE,
            SELECTABLE_PLANE
        }

        private readonly RadioButton rbNoPlane = new RadioButton { Name = "rbNoPlane", Text = "Lines as picked", Location = new Point(12, 12), AutoSize = true };

        /// <summary>
        /// Checked by default, so accepting the dialog without a change gives SELECTABLE_PLANE,
        /// while FrmBaseModelLinesCreation starts at NO_PLANE.
        /// </summary>
        private readonly RadioButton rbSelectablePlane = new RadioButton { Name = "rbSelectablePlane", Text = "Project on a selected face", Location = new Point(12, 36), AutoSize = true, Checked = true };

        public FrmBasePlaneSelection()
        {
            Text = "Plane";
            ClientSize = new Size(260, 110);
            Button btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(92, 72), DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(173, 72), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { rbNoPlane, rbSelectablePlane, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        public PlaneMode GetSelectedMode()
        {
            // The two radio buttons share one container and so exclude each other. Any state other
            // than the projection choice gives NO_PLANE.
            return rbSelectablePlane.Checked ? PlaneMode.SELECTABLE_PLANE : PlaneMode.NO_PLANE;
        }
    }
}
