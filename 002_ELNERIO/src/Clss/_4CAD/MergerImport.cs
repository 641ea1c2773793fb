/*
 * Places a merger element's raster file into model space as an image whose corners come from the
 * element's shape points, and removes it again by file path. Insertion picks the file according to
 * InterfaceListener.LSE_VERSION and registers one RasterImageDef per file name in the drawing's
 * image dictionary. It then takes the bounding rectangle of the shape's u and v values, passes the
 * corners through PointUtil, and appends a RasterImage oriented to that rectangle, all inside one
 * locked transaction. Deletion hands the same resolved path to ImageUtil.Delete. Errors are shown
 * in a message box rather than rethrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Bricscad.ApplicationServices;
using Bricscad.EditorInput;

using ELNERIO.Clss;
using TELRINEX.Common.Logs;

using TELRINEX.Common.Interface;
using System.Globalization;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Color = Teigha.Colors.Color;

namespace ELNERIO.Clss._4CAD
{
    /// <summary>
    /// Inserts and removes raster images of merger elements
    /// </summary>
    class MergerImport
    {
        /// <summary>
        /// Import merger image
        /// </summary>
        /// <param name="element"></param>
        internal static void Import(LSEElement element)
        {
            InsertImages(element);
        }

        internal static void InsertImages(LSEElement element)
        {
            // Versions above 3.3 read the first entry of Process.References.FilePath, and older
            // ones read Process.FilePath. The path is made absolute, and its bare file name
            // becomes both the dictionary key and the image name.
            string file = Path.GetFullPath(InterfaceListener.LSE_VERSION > 3.3m ? element.Process.References.FilePath[0].Value : element.Process.FilePath.Value);
            string fileName = Path.GetFileName(file);

            // A missing file only shows a message; nothing is inserted and no zoom happens.
            if (!File.Exists(file)) System.Windows.Forms.MessageBox.Show(file + " does not exist.");
            else
            {
                try
                {
                    RasterImageDef raster = null;
                    bool IsNewObject = false;

                    Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    Database acDb = acDoc.Database;

                    // Lock the current document
                    using (acDoc.LockDocument())
                    {
                        // Start a transaction
                        using (var acTrans = acDb.TransactionManager.StartTransaction())
                        {
                            // The image dictionary is created on first use, so the first image in
                            // a drawing goes through the same steps as later ones.
                            ObjectId imageDictID = RasterImageDef.GetImageDictionary(acDb);
                            if (imageDictID.IsNull)
                            {
                                imageDictID = RasterImageDef.CreateImageDictionary(acDb);
                            }

                            ObjectId imageDef_ID;
                            DBDictionary namedImagesDict = acTrans.GetObject(imageDictID, OpenMode.ForRead) as DBDictionary;

                            // The key is the file name without its folder, so a second file with
                            // the same name from another folder counts as already present.
                            // Returning here disposes the transaction uncommitted and skips the
                            // zoom.
                            if (namedImagesDict.Contains(fileName))
                            {
                                return;
                            }

                            RasterImageDef acRasterDef = new RasterImageDef
                            {
                                SourceFileName = file
                            };
                            namedImagesDict.UpgradeOpen();

                            // SetAt stores the definition under the file name and returns the id
                            // that the image references below. Load then reads the file into the
                            // definition.
                            imageDef_ID = namedImagesDict.SetAt(fileName, acRasterDef);
                            acRasterDef.Load();
                            acTrans.AddNewlyCreatedDBObject(acRasterDef, true);
                            raster = acRasterDef;

                            IsNewObject = true;

                            BlockTable bt = acTrans.GetObject(acDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                            BlockTableRecord btr = acTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                            #region Get image bounds

                            // The bounds start at opposite extremes so that the first point sets
                            // both min and max. u and v are parsed with the invariant culture, so
                            // a decimal point is expected and a malformed number throws into the
                            // catch below. For example, points (0,0), (4,0), (4,3) and (0,3) give
                            // minX 0, maxX 4, minY 0 and maxY 3.
                            double minX = Double.MaxValue;
                            double maxX = Double.MinValue;
                            double minY = Double.MaxValue;
                            double maxY = Double.MinValue;

                            LSEElementGeometryPoint3d[] pointCollection = element.Geometry.Shape.Point3d;

                            for (int i = 0; i < pointCollection.Length; i++)
                            {
                                LSEElementGeometryPoint3d p = element.Geometry.Shape.Point3d[i];

                                double newX = double.Parse(p.u, CultureInfo.InvariantCulture);
                                double newY = double.Parse(p.v, CultureInfo.InvariantCulture);
                                if (minX > newX) minX = newX;
                                if (maxX < newX) maxX = newX;
                                if (minY > newY) minY = newY;
                                if (maxY < newY) maxY = newY;
                            }

                            // Corners are built from the min/max bounds: minXminY is the origin,
                            // maxXminY sets the width and minXmaxY sets the height.
                            Vector3d minXmaxY = new Vector3d(minX, maxY, 0);
                            Vector3d minXminY = new Vector3d(minX, minY, 0);
                            Vector3d maxXminY = new Vector3d(maxX, minY, 0);
                            Vector3d maxXmaxY = new Vector3d(maxX, maxY, 0);


                            // Each corner is rounded to 4 decimals before PointUtil.UnitConvert is
                            // applied.
                            minXmaxY = PointUtil.UnitConvert(PointUtil.roundP3d(minXmaxY, 4), true);
                            minXminY = PointUtil.UnitConvert(PointUtil.roundP3d(minXminY, 4), true);
                            maxXminY = PointUtil.UnitConvert(PointUtil.roundP3d(maxXminY, 4), true);
                            maxXmaxY = PointUtil.UnitConvert(PointUtil.roundP3d(maxXmaxY, 4), true);

                            #endregion

                            // Define raster image.
                            using (RasterImage acRaster = new RasterImage())
                            {
                                acRaster.ImageDefId = imageDef_ID;


                                // The orientation's axis vectors carry the image size. With the
                                // example bounds and no unit change, wdt is (4,0,0) and hgt is
                                // (0,3,0), which puts the image's lower-left corner at (0,0,0).
                                Vector3d wdt = maxXminY - minXminY;
                                Vector3d hgt = minXmaxY - minXminY;
                                Point3d InsertionPoint = new Point3d(minXminY.X, minXminY.Y, minXminY.Z);

                                Log.WriteAsync("#InsPt:" + InsertionPoint.ToString() + ",width:" + wdt.ToString() + ",height:" + hgt.ToString());

                                CoordinateSystem3d coord = new CoordinateSystem3d(InsertionPoint, wdt, hgt);
                                acRaster.Orientation = coord;
                                acRaster.Name = fileName;
                                // The image is appended and added to the transaction first; only
                                // then does AssociateRasterDef link it to its definition.
                                btr.AppendEntity(acRaster);
                                acTrans.AddNewlyCreatedDBObject(acRaster, true);
                                acRaster.AssociateRasterDef(raster);
                            }
                            if (IsNewObject)
                                raster.Dispose();


                            acTrans.Commit();
                        }

                        // Zoom on the objects by ZOOM Extents to see the point
                        UtilsBricsCAD.BringViewForward();
                            
                    }
                }
                catch (System.Exception ex)
                {
                    // Any failure, parse errors included, is shown to the user and logged. A
                    // failure before the commit leaves the transaction disposed uncommitted, so
                    // nothing from this call is kept.
                    System.Windows.Forms.MessageBox.Show(ex.ToString());
                    Log.WriteAsync(ex);
                }
            }
        }

        /// <summary>
        /// Delete merger image
        /// </summary>
        /// <param name="element"></param>
        internal static void Delete(LSEElement element)
        {
            // Resolves the file exactly as InsertImages does, and removal only runs while that
            // file still exists on disk.
            string file = Path.GetFullPath(InterfaceListener.LSE_VERSION > 3.3m ? element.Process.References.FilePath[0].Value : element.Process.FilePath.Value);

            if (!File.Exists(file)) System.Windows.Forms.MessageBox.Show(file + " does not exist.");
            else
            {
                try
                {
                    // Grup of img to delete
                    string[] imgToDelete = {file};
                    // Delete functions
                    ImageUtil.Delete(imgToDelete);
                }
                catch (System.Exception ex)
                {
                    // Errors here are shown but, unlike in InsertImages, not logged.
                    System.Windows.Forms.MessageBox.Show(ex.ToString());
                }
            }
            
        }
    }
}
