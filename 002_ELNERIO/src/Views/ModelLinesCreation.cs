/*
 * Fills the line-creation hooks of FrmBaseModelLinesCreation with operations on the active
 * drawing. It lists the drawing's linetypes and hands the linetype choice to the host's linetype
 * command. It also turns point strings into lines, projected onto plane when that field is set.
 */
using System.Windows.Forms;
using ELNERIO.Clss;
using Teigha.Geometry;

using Bricscad.ApplicationServices;
using Bricscad.EditorInput;

using Teigha.DatabaseServices;
using PCViews;

namespace ELNERIO.Views
{
    public partial class ModelLinesCreation: FrmBaseModelLinesCreation
    {
        /// <summary>
        /// When plane is null, points are used as parsed; when it is set, every point is projected
        /// onto it before lines are drawn.
        /// </summary>
        public Teigha.Geometry.Plane plane = null;

        public ModelLinesCreation()
        {
            InitializeComponent();
        }

        protected override void LoadLineTypes(ComboBox cboLineTypes)
        {
            Document doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // The transaction only reads, so it is disposed without a Commit.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LinetypeTable lt = tr.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;

                foreach (ObjectId id in lt)
                {
                    LinetypeTableRecord ltr = (LinetypeTableRecord)tr.GetObject(id, OpenMode.ForRead);
                    // Entries read as Name-Description; for example, a record named Continuous
                    // with the description "Solid line" shows as "Continuous-Solid line".
                    cboLineTypes.Items.Add(ltr.Name + "-" + ltr.AsciiDescription);
                }
            }
        }

        protected override void SetLineType()
        {
            base.Close();
            // Closes the form, then queues _LT followed by ObleRa_CREATE_MODELLINE, each ended by
            // a carriage return that acts as Enter. The line command therefore starts again after
            // the linetype dialog.
            BCADCommandUtil.SendCommand("_LT" + "\r" + "ObleRa_CREATE_MODELLINE" + "\r", "");
        }

        protected override bool CreateModelLine(System.Collections.Generic.List<string> lstPoints)
        {
            // Only lstPoints[0] and lstPoints[1] are used; a list with fewer than two entries
            // throws.
            Vector3d startPoint = PointUtil.StringToXYZPoint(lstPoints[0], true);
            Vector3d endPoint = PointUtil.StringToXYZPoint(lstPoints[1], true);

            Point3d start = PointUtil.FromVector(startPoint);
            Point3d end = PointUtil.FromVector(endPoint);

            if (plane != null)
            {
                start = UtilsBricsCAD.ProjectOnto(plane, start);
                end = UtilsBricsCAD.ProjectOnto(plane, end);
            }

            return (LineUtil.CreateLine(start, end, null)).IsNull == false;
        }
        protected override bool CreateModelLineBy3Point(System.Collections.Generic.List<string> lstPoints)
        {

            Vector3d startPoint = PointUtil.StringToXYZPoint(lstPoints[0], true);
            Vector3d middlePoint = PointUtil.StringToXYZPoint(lstPoints[1], true);
            Vector3d endPoint = PointUtil.StringToXYZPoint(lstPoints[2], true);

            Point3d start = PointUtil.FromVector(startPoint);
            Point3d middle = PointUtil.FromVector(middlePoint);
            Point3d end = PointUtil.FromVector(endPoint);

            if(plane != null)
            {
                start = UtilsBricsCAD.ProjectOnto(plane, start);
                middle = UtilsBricsCAD.ProjectOnto(plane, middle);
                end = UtilsBricsCAD.ProjectOnto(plane, end);
            }

            // The marker is built from the raw strings, before any projection. The three lines
            // then form a closed triangle: start to middle, middle to end and end to start. The
            // returned value is the one from the closing end-to-start line.
            bool result = UtilsBricsCAD.CreateMarker(lstPoints);

            result = (LineUtil.CreateLine(start, middle, null)).IsNull == false;
            result = (LineUtil.CreateLine(middle, end, null)).IsNull == false;
            result = (LineUtil.CreateLine(end, start, null)).IsNull == false;

            return result;
        }
    }
}
