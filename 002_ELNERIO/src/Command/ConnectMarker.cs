/*
 * Draws a line between two marker points the user picks. Both prompts share one options object
 * that accepts only DBPoint entities, with its message swapped for the second pick. Cancelling
 * either prompt ends the command without drawing. The two positions are read in a short
 * transaction, and after it ends LineUtil.CreateLine adds a blue line with no extended data.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using TELRINEX.Common.Clss;
using System.Text;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using ResultBuffer = Teigha.DatabaseServices.ResultBuffer;
using ELNERIO.Clss;
using Bricscad.Ribbon;
using TELRINEX.Common.Interface;

namespace ELNERIO.Command
{
    class ConnectMarker : BCADCommand
    {
        protected override void _RunCommand()
        {
            var dwg = Application.DocumentManager.MdiActiveDocument;
            Editor ed = dwg.Editor;

            // Select First Marker
            var markerOptions = new PromptEntityOptions(PCResources.Resx.GetString("MARKER.SELECT_FIRST", ""));
            markerOptions.SetRejectMessage(PCResources.Resx.GetString("SELECTION.IS_NOT_MARKER", ""));
            // The true flag matches DBPoint exactly, not derived classes; any other entity shows
            // the reject message.
            markerOptions.AddAllowedClass(typeof(DBPoint), true);
            PromptEntityResult firstResult = ed.GetEntity(markerOptions);
            // Select Second Marker
            if (firstResult.Status == PromptStatus.OK)
            {
                ObjectId firstObjecId = firstResult.ObjectId;
                markerOptions.Message = PCResources.Resx.GetString("MARKER.SELECT_SECOND", "");
                PromptEntityResult secondResult = ed.GetEntity(markerOptions);
                if (secondResult.Status == PromptStatus.OK)
                {
                    ObjectId secondObjecId = secondResult.ObjectId;
                    Database db = HostApplicationServices.WorkingDatabase;

                    Point3d FirstP3d=new Point3d();
                    Point3d SecondP3d=new Point3d();
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // A failed cast leaves that position at the origin.
                        DBPoint dbPoint = tr.GetObject(firstObjecId, OpenMode.ForRead) as DBPoint;
                        if (dbPoint != null)
                        {
                            FirstP3d = dbPoint.Position;
                        }
                        dbPoint = tr.GetObject(secondObjecId, OpenMode.ForRead) as DBPoint;
                        if (dbPoint != null)
                        {
                            SecondP3d = dbPoint.Position;
                        }

                        // Committing ends the read-only transaction without rolling anything back.
                        tr.Commit();
                    }

                    if (firstObjecId != ObjectId.Null && secondObjecId != ObjectId.Null)
                    {
                        LineUtil.CreateLine(FirstP3d, SecondP3d, null);
                    }
                }
            }
        }
    }


}
