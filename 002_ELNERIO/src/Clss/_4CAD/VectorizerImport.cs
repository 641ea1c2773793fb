/*
 * Draws an element's line geometry into the active drawing on a layer named after the element, and
 * later erases that layer with everything on it. Import first makes the element's layer current
 * through CreateLayer. It then looks up both point references of each line in the element's point
 * list and draws a line tagged with the element's uuid. Delete passes the element's name to
 * LayerDelete, which erases every entity on that layer before erasing the layer record.
 * CreateLayer reads and bumps the shared static color counter.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using TELRINEX.Common.Interface;
using TELRINEX.Common.Logs;
using System;
using System.Linq;
using System.Windows.Forms;
using Teigha.Colors;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Application = Bricscad.ApplicationServices.Application;
namespace ELNERIO.Clss._4CAD
{
    internal static class VectorizerImport
    {
        /// <summary>
        /// Shared across all imports and bumped once per created layer, so each new layer gets the
        /// next color index, from 1 to 255 and round again.
        /// </summary>
        static short _colorIndex;
        internal static void Import(LSEElement element)
        {
            // The element's layer, new or existing, becomes the current layer, so the lines
            // created below land on it. If the layer cannot be made, nothing is imported.
            if (!CreateLayer(element)) return;

            LSEElementGeometryPoint3d[] points = element.Geometry.Point3d;
            LSEAnnotationElementGeometryGroupLine[] lines = element.Geometry.Group.Line;
            // Elements without a line group still get their layer, but no geometry is drawn.
            if (lines != null)
            {
                foreach (var line in element.Geometry.Group.Line)
                {
                    // Each reference must match at most one point. If none matches, that line is
                    // skipped; if two points share the id, SingleOrDefault throws.
                    LSEElementGeometryPoint3d pref1 =
                        points.Where(p => p.id == line.pref1).SingleOrDefault();
                    LSEElementGeometryPoint3d pref2 =
                        points.Where(p => p.id == line.pref2).SingleOrDefault();
                    if (pref1 != null && pref2 != null)
                    {
                        Vector3d pt1 = PointUtil.StringToXYZPoint(pref1.Value, true);
                        Vector3d pt2 = PointUtil.StringToXYZPoint(pref2.Value, true);
                        // Group code 1001 names the application and 1000 holds a string, so each
                        // line carries the element's uuid as extended data.
                        ResultBuffer rb = new ResultBuffer();
                        rb.Add(new TypedValue(1001, "Vectorizer"));
                        rb.Add(new TypedValue(1000, element.uuid));

                        LineUtil.CreateLine(PointUtil.FromVector(pt1), PointUtil.FromVector(pt2), rb);
                    }
                }
                // Runs once, after all lines of the element have been drawn.
                UtilsBricsCAD.BringViewForward();
            }
            else
                MessageBox.Show("Curve import is not implemented yet!");
        }
        /// <summary>
        /// Always acts on the active document, whichever document the element was imported into.
        /// </summary>
        internal static void Delete(LSEElement element)
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            // The lock is released when the method returns.
            using DocumentLock documentLock = document.LockDocument();

            Database db = document.Database;

            // The layer is found by the element's name, the same name used when the layer was
            // created. The status text returned is shown.
            document.Editor.WriteMessage("\n" + LayerDelete(db, element.name));
        }
        /// <summary>
        /// Reports its outcome as a status text instead of throwing. Layer "0" is refused before a
        /// transaction starts, and a missing name reports not found. An exception inside the try
        /// comes back as "Error: " plus its message.
        /// </summary>
        internal static string LayerDelete(Database db, string layerName)
        {

            if (layerName == "0")
            {
                return "Layer '0' cannot be deleted.";
            }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LayerTable layerTable = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                if (!layerTable.Has(layerName))
                {
                    return "Layer '" + layerName + "' not found.";
                }

                // Make layer "0" the current layer
                db.Clayer = layerTable["0"];

                // Get layerId
                try
                {
                    ObjectId layId = layerTable[layerName];
                    if (db.Clayer == layId)
                    {
                        return "Current layer cannot be deleted.";
                    }

                    LayerTableRecord lr = (LayerTableRecord)tr.GetObject(layId, OpenMode.ForWrite);
                    // Unlocked first, since entities on a locked layer cannot be opened for write
                    // and erased.
                    lr.IsLocked = false;


                    // Check whether any object is on this layer
                    BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    // Every block table record is walked, model space, paper spaces and block
                    // definitions alike, so entities inside block definitions on this layer are
                    // erased too.
                    foreach (ObjectId btrId in blockTable)
                    {
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForRead);
                        foreach (ObjectId entId in btr)
                        {
                            Entity entity = (Entity)tr.GetObject(entId, OpenMode.ForRead);
                            // Entities are matched by layer name, the same name the layer was
                            // looked up by.
                            if (entity.Layer == layerName)
                            {
                                // Delete the Entity at same Layer
                                entity.UpgradeOpen();
                                entity.Erase();
                            }
                        }
                    }

                    // The layer record is erased after its entities, in the same transaction, so
                    // Commit applies both together.
                    lr.Erase();
                    tr.Commit();
                    return "Layer '" + layerName + "' have been deleted.";
                }

                catch (Exception ex)
                {
                    // Returns without Commit, so disposing the transaction discards the erasures
                    // made so far.
                    return "Error: " + ex.Message;
                }
            }
        }

        /// <summary>
        /// Returns false only when a Teigha runtime exception is caught and logged. Any other
        /// exception reaches the caller.
        /// </summary>
        public static bool CreateLayer(LSEElement element)
        {
            try
            {
                Document document = Application.DocumentManager.MdiActiveDocument;
                // The lock is released when the method returns.
                using DocumentLock documentLock = document.LockDocument();

                Database db = document.Database;
                Editor ed = document.Editor;

                // Start a transaction
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);

                    string layerName = element.name;

                    // An existing layer is reused and made current; the color counter is left
                    // unchanged.
                    if (lt.Has(layerName))
                    {
                        ed.WriteMessage("\nA layer with this name already exists.");
                        db.Clayer = lt[layerName];
                        trans.Commit();
                        return true;
                    }

                    // The post-increment uses the old counter value. A counter of 0 gives color 1,
                    // 254 gives 255, and 255 gives 1 again.
                    LayerTableRecord ltr =
                        new LayerTableRecord
                        {
                            Name = layerName,
                            Color = Color.FromColorIndex(ColorMethod.ByColor, (short)(_colorIndex++ % 255 + 1))
                        };

                    // The table was opened for read and is upgraded only when a record is actually
                    // added.
                    lt.UpgradeOpen();
                    ObjectId ltId = lt.Add(ltr);
                    // Registers the new record with the transaction, so Commit writes it and
                    // disposal without Commit drops it.
                    trans.AddNewlyCreatedDBObject(ltr, true);

                    db.Clayer = ltId; //set current later to new layer

                    trans.Commit();
                }
                return true;
            }
            catch (Teigha.Runtime.Exception ex)
            {
                Log.Write(ex.Message);
                return false;
            }
        }
    }
}
