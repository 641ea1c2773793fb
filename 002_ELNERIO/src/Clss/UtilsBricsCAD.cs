/*
 * Wraps common work on the active drawing's database: reading and appending model-space entities,
 * registering XData application names, creating, switching, deleting and checking named views,
 * projecting points onto a plane, placing point markers, dumping object properties, picking a
 * solid face and zooming to extents. Several methods open their own transaction on the active
 * document and commit it themselves. GetEntities, the transaction-taking PostToDatabase and
 * AddRegAppTableRecord instead run inside a transaction that the caller owns and must commit. Both
 * PostToDatabase overloads register XData app names before appending the entity. View switching
 * and zooming are sent as BCADCommandUtil command strings rather than done through the database.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using ELNERIO.Clss._4CAD;

using TELRINEX.Common.Interface;
using TELRINEX.Common.Logs;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Threading;

using Point = System.Windows.Point;
using Color = Teigha.Colors.Color;
using Document = Bricscad.ApplicationServices.Document;
using Entity = Teigha.DatabaseServices.Entity;
using Point3d = Teigha.Geometry.Point3d;
using Polyline = Teigha.DatabaseServices.Polyline;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;

namespace ELNERIO.Clss
{
    /// <summary>
    /// Only static helpers with no fields, so each call depends only on its arguments and the
    /// currently active document.
    /// </summary>
    internal class UtilsBricsCAD
    {
        //https://forums.autodesk.com/t5/net/iterate-over-all-dwg-entities-of-certain-type-in-linq/td-p/4004881
        public static IEnumerable<T> GetEntities<T>(Transaction tr, Database db) where T : Entity
        {
            // This is a lazy iterator, so none of this runs until the caller enumerates. The
            // transaction must stay open for the whole enumeration because every object is opened
            // through it.
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
            // Only model space is scanned; paper-space layouts and block definitions are not
            // visited. The as-cast drops objects of other types, so asking for Polyline yields
            // only polylines, while asking for Entity yields every model-space entity.
            foreach (ObjectId id in ms)
            {
                T e = tr.GetObject(id, OpenMode.ForRead) as T;
                if (e != null) yield return e;
            }
        }

        /// <summary>
        /// Appends the entity to model space inside the caller's transaction and returns its new
        /// ObjectId. Nothing is committed here, so the entity only persists if the caller commits.
        /// </summary>
        public static ObjectId PostToDatabase(Transaction transaction, Database database, Entity entity)
        {
            ObjectId objectId = ObjectId.Null;

            if (entity.XData != null)
            {
                // Get the application names we need to add/ensure
                ResultBuffer resultBuffer = entity.XData;
                var resultBufferEnumerator = resultBuffer.GetEnumerator();
                while (resultBufferEnumerator.MoveNext())
                {
                    TypedValue tv = resultBufferEnumerator.Current;
                    // Group code 1001 marks an application name inside XData. Each one found is
                    // made to exist in this database's RegApp table before the entity is appended,
                    // and names already present are left alone by AddRegAppTableRecord.
                    if (tv.TypeCode == 1001) //DxfCode.ExtendedDataRegAppName)
                    {
                        AddRegAppTableRecord(transaction, database, tv.Value.ToString());
                    }
                }
            }

            // Model space is opened for write only after the RegApp work, because AppendEntity
            // needs write access to it.
            BlockTable blockTable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
            var blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
            objectId = blockTableRecord.AppendEntity(entity);
            // Ties the new object to the transaction, so it is kept or rolled back together with
            // it.
            transaction.AddNewlyCreatedDBObject(entity, true);
            return objectId;
        }

        /// <summary>
        /// Follows the same steps as the overload above, but works on the active document's
        /// database in a transaction of its own. That transaction is committed before returning, so
        /// the entity is stored once this returns.
        /// </summary>
        public static ObjectId PostToDatabase(Entity entity)
        {
            ObjectId objectId = ObjectId.Null;
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                if (entity.XData != null)
                {
                    // Get the application names we need to add/ensure
                    ResultBuffer resultBuffer = entity.XData;
                    var resultBufferEnumerator = resultBuffer.GetEnumerator();
                    while (resultBufferEnumerator.MoveNext())
                    {
                        TypedValue tv = resultBufferEnumerator.Current;
                        if (tv.TypeCode == 1001) //DxfCode.ExtendedDataRegAppName)
                        {
                            AddRegAppTableRecord(transaction, database, tv.Value.ToString());
                        }
                    }
                }

                BlockTable blockTable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                var blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                objectId = blockTableRecord.AppendEntity(entity);
                transaction.AddNewlyCreatedDBObject(entity, true);
                transaction.Commit();
            }
            return objectId;
        }

        /// <summary>
        /// Adds a RegApp record named appName only if the table lacks one; an existing name leaves
        /// the table untouched. It needs a transaction that the caller will commit.
        /// </summary>
        public static void AddRegAppTableRecord(Transaction tr, Database db, string appName)
        {
            var rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
            if (!rat.Has(appName))
            {
                using (var ratr = new RegAppTableRecord())
                {
                    ratr.Name = appName;
                    // The table is opened for read above and raised to write only when a record is
                    // actually added, then returned to read mode.
                    rat.UpgradeOpen();
                    rat.Add(ratr);
                    rat.DowngradeOpen();
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }
            }
        }

        /// <summary>
        /// Creates a named view that holds only its name, and only when no view by that name
        /// exists. If the name is taken, nothing is written and the view is not made current
        /// either, because all the work, including the commit, sits inside the existence check.
        /// </summary>
        public static void CreateNamedView(string viewName, bool makeCurrent = true)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            using (Teigha.DatabaseServices.Transaction transaction = database.TransactionManager.StartTransaction())
            {
                ViewTable vtable = transaction.GetObject(database.ViewTableId, OpenMode.ForRead) as ViewTable;
                if (!vtable.Has(viewName))
                {
                    vtable.UpgradeOpen();
                    using (var viewTableRecord = new ViewTableRecord())
                    {
                        viewTableRecord.Name = viewName;
                        vtable.Add(viewTableRecord);
                        transaction.AddNewlyCreatedDBObject(viewTableRecord, true);
                        if (makeCurrent)
                        {
                            // Applies the new record to the editor's current view before the
                            // commit.
                            doc.Editor.SetCurrentView(viewTableRecord);
                        }
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Adds a view record built by the caller under its own name, giving it the visual style
        /// stored under the key BIM when the drawing has one, then optionally switches to the view
        /// by name. The document stays locked for the whole transaction.
        /// </summary>
        public static void CreateNamedView(ViewTableRecord viewTableRecord, bool makeCurrent = true)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;

            using (doc.LockDocument())
            using (Teigha.DatabaseServices.Transaction transaction = database.TransactionManager.StartTransaction())
            {
                ViewTable vtable = transaction.GetObject(database.ViewTableId, OpenMode.ForRead) as ViewTable;
                // An existing view with the same name is not replaced, so the passed record is
                // then never added, yet the view with that name is still made current below.
                if (!vtable.Has(viewTableRecord.Name))
                {
                    DBDictionary vsdict = transaction.GetObject(database.VisualStyleDictionaryId, OpenMode.ForRead) as DBDictionary;
                    try
                    {
                        // GetAt throws when no BIM visual style exists. The empty catch keeps
                        // whatever VisualStyleId the record already had and goes on to add the
                        // view.
                        viewTableRecord.VisualStyleId = vsdict.GetAt("BIM");
                    }
                    catch (Teigha.Runtime.Exception)
                    {
                    }

                    vtable.UpgradeOpen();
                    vtable.Add(viewTableRecord);
                    transaction.AddNewlyCreatedDBObject(viewTableRecord, true);
                }

                if (makeCurrent)
                {
                    // Switching goes through the command line by name, so it targets whichever
                    // record owns that name in the table.
                    SetCurrentView(viewTableRecord.Name);
                }

                // The commit runs in every case, even when nothing was added.
                transaction.Commit();
            }
        }

        /// <summary>
        /// Types the view name into the command line as part of a scripted string in which each \r
        /// acts as Enter, so a name containing \r would be split into separate inputs.
        /// </summary>
        public static void SetCurrentView(string viewName)
        {
            BCADCommandUtil.SendCommand("-V\rR\r" + viewName + "\r", "");
        }

        /// <summary>
        /// Delete this tool's Named View instance.
        /// </summary>
        public static void DeleteNamedView(string viewName)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            using (Teigha.DatabaseServices.Transaction transaction = database.TransactionManager.StartTransaction())
            {
                ViewTable vtable = transaction.GetObject(database.ViewTableId, OpenMode.ForRead) as ViewTable;
                // A missing name is not an error; the transaction is simply disposed without a
                // commit.
                if (vtable.Has(viewName))
                {
                    vtable.UpgradeOpen();
                    var viewTableRecord = transaction.GetObject(vtable[viewName], OpenMode.ForWrite) as ViewTableRecord;
                    // The erase is kept only through the commit that follows.
                    viewTableRecord.Erase();
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Works on whatever database is passed, not only the active one. It returns false for a
        /// name that is not in the view table, and never commits because nothing is changed.
        /// </summary>
        public static bool IsNamedViewExists(Database database, string viewName)
        {
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                using (ViewTable vtable = transaction.GetObject(database.ViewTableId, OpenMode.ForRead) as ViewTable)
                {
                    return vtable.Has(viewName);
                }
            }
        }

        /// <summary>
        /// This is an orthogonal projection. d is the signed distance of p from the plane along the
        /// normal, and subtracting d times the normal lands on the plane when the normal has unit
        /// length. For example, the plane z = 0 with normal (0,0,1) and p = (1,2,5) gives d = 5 and
        /// the result (1,2,0).
        /// </summary>
        public static Point3d ProjectOnto(Teigha.Geometry.Plane plane, Point3d p)
        {
            Vector3d n = plane.Normal;
            var d = n.DotProduct(p - plane.GetCoordinateSystem().Origin);
            return p - d * plane.Normal;
        }

        /// <summary>
        /// Turns each coordinate string into a DBPoint in model space and logs the new handle with
        /// the parsed and original text. It stops at the first point whose id comes back null and
        /// returns false; points posted before it stay in the drawing, since each is committed in
        /// its own transaction. An empty list returns false because success starts false.
        /// </summary>
        public static bool CreateMarker(List<string> points)
        {
            bool success = false;
            foreach (string s in points)
            {
                Vector3d r = PointUtil.StringToXYZPoint(s, true);
                DBPoint dBPoint = new(PointUtil.FromVector(r));
                ObjectId pointId = PostToDatabase(dBPoint);
                success = !pointId.IsNull;
                if (success)
                {
                    Log.WriteAsync("MARKER#" + pointId.Handle.ToString() + "#R:" + r.ToString() + "#O:" + s.ToString());
                }
                else
                {
                    Log.WriteAsync("MARKER#ERROR CREATION #R:" + r.ToString() + "#O:" + s);
                    return false;
                }
            }
            return success;
        }


        /// <summary>
        /// Shows all readable properties of a database object in an alert dialog.
        /// </summary>
        /// <param name="obj">Object to be diagnostically printed</param>
        public static void Dump(DBObject obj)
        {
            //Call the GetType method to get the type object for this instance type.
            string resultAl = string.Format("Properties of the {0} with handle {1}:\n", obj.GetType().Name, obj.Handle);

            // Get properties using reflection.    
            PropertyInfo[] pi = obj.GetType().GetProperties();

            // Display property name and value.
            foreach (PropertyInfo pro in pi)
            {
                // Properties whose getters throw are skipped instead of ending the dump.
                object propValue = null;
                try
                {
                    propValue = pro.GetValue(obj, null);
                }
                catch
                {
                    continue;
                }
                resultAl += (string.Format("\t{0}: {1}\n", pro.Name, propValue));
            }

            // All lines are collected first so the whole listing shows in a single alert.
            Application.ShowAlertDialog(resultAl);
        }

        /// <summary>
        /// Prompts until the user picks a face of a 3D solid and returns that face. It returns null
        /// once a prompt ends with any status other than OK, such as a cancel.
        /// </summary>
        public static Entity PickFace()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            Editor ed = doc.Editor;

            SubentityType subentType = SubentityType.Face;

            // SingleOnly together with ForceSubSelections makes one pick return one object with
            // its picked subentities, so index 0 below is the only selection.
            PromptSelectionOptions opts = new()
            {
                SingleOnly = true,
                SinglePickInSpace = true,
                ForceSubSelections = true,
                MessageForAdding = "select a face"
            };

            while (true)
            {
                // Clears any pre-selection on each round so that GetSelection cannot take objects
                // that were already selected.
                ed.SetImpliedSelection(new ObjectId[0]);


                PromptSelectionResult res = ed.GetSelection(opts);

                if (res.Status != PromptStatus.OK)
                    break;

                SelectionSet selSet = res.Value;

                SelectedObject selObj = selSet[0];

                // Only objects whose class derives from Solid3d are accepted; anything else
                // prompts again.
                if (!selObj.ObjectId.ObjectClass.IsDerivedFrom(RXClass.GetClass(typeof(Solid3d))))
                {
                    ed.WriteMessage("\nYou didn't select a face, please try again...");
                    continue;
                }
                using (Transaction trans = database.TransactionManager.StartTransaction())
                {
                    Solid3d solid = trans.GetObject(selObj.ObjectId, OpenMode.ForRead) as Solid3d;

                    SelectedSubObject[] subObjects = selObj.GetSubentities();
                    SubentityId subentId = subObjects[0].FullSubentityPath.SubentId;
                    if (subentType != subentId.Type)
                    {
                        ed.WriteMessage("\nInvalid Subentity Type: " + subObjects[0].FullSubentityPath.SubentId.Type.ToString() + ", please try again...");
                        // Leaving the using here disposes the transaction without a commit.
                        // Nothing was changed, so the retry starts clean.
                        continue;
                    }

                    // Rebuilds the path from the solid's id and the picked subentity id.
                    FullSubentityPath fullPath = new FullSubentityPath(new ObjectId[] { solid.ObjectId }, subentId);

                    // The face entity is created from the solid and is not added to the database;
                    // the caller receives it undisposed.
                    Entity ent = solid.GetSubentity(fullPath);
                    trans.Commit();

                    return ent;
                }

            }
            return null;
        }

        /// <summary>
        /// Runs ZOOM Extents through an AutoLISP command expression sent to the command line.
        /// </summary>
        public static void BringViewForward()
        {
            string command = "(command \"_zoom\" \"_e\") ";
            BCADCommandUtil.SendCommand(command, "");
        }
    }
}
