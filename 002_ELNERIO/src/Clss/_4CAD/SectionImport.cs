/*
 * Places a scanned sheet described by an element's LSE data into the active drawing, and removes
 * it again. Import reads six control points, from Point3d in formats above version 3.3 or from PX
 * to NZ otherwise. It then either attaches a companion "_layout" DWG as an xref, or inserts the
 * sheet's tile images, builds a live Section and stores a named view for it. It can also build a
 * named UCS from the tile corners. The static isSection flag carries the section-or-layout
 * decision from GetType to the view and UCS steps. Delete undoes the xref, the images, the Section
 * and the named view.
 */
using Bricscad.ApplicationServices;
using ELNERIO.Views;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Interface;
using TELRINEX.Common.Logs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace ELNERIO.Clss._4CAD
{
    internal static class SectionImport
    {

        /// <summary>
        /// Set by Import on each call through GetType and read later in the same call. It is
        /// static, so concurrent imports would share it.
        /// </summary>
        private static bool isSection;
        private static bool GetType(LSEElement element)
        {
            bool controls = InterfaceListener.LSE_VERSION > 3.3m;
            // Split(' ')[2] needs at least three space-separated tokens; a shorter point string
            // throws IndexOutOfRangeException. The comparison is on the raw text, so "5" and "5.0"
            // count as different Z values.
            string left = (controls ? element.Geometry.Controls.Point3d[0] : element.Geometry.PX).Value.Split(' ')[2];
            string right = (controls ? element.Geometry.Controls.Point3d[1] : element.Geometry.NX).Value.Split(' ')[2];
            string lower = (controls ? element.Geometry.Controls.Point3d[2] : element.Geometry.PY).Value.Split(' ')[2];
            string upper = (controls ? element.Geometry.Controls.Point3d[3] : element.Geometry.NY).Value.Split(' ')[2];
            // Only the third space-separated token (Z) of the left, right, lower and upper points
            // (the first four control points after 3.3, PX, NX, PY and NY before) is compared. If
            // left and right share a Z, and lower and upper share a Z, the element lies flat and
            // counts as a layout, so the result is false. Any Z difference makes it a vertical
            // section. For example, "0 0 5" and "10 0 5" with equal lower and upper Z
            // gives false.
            return !(left == right && lower == upper);
        }
        internal static void Import(LSEElement element)
        {
            // Left and right form the X pair, lower and upper the Y pair, near and far the Z pair.
            // All later geometry is measured from the midpoint of left and right.
            string left, right, lower, upper, near, far;
            if (InterfaceListener.LSE_VERSION > 3.3m)
            {
                left = element.Geometry.Controls.Point3d[0].Value;
                right = element.Geometry.Controls.Point3d[1].Value;
                lower = element.Geometry.Controls.Point3d[2].Value;
                upper = element.Geometry.Controls.Point3d[3].Value;
                near = element.Geometry.Controls.Point3d[4].Value;
                far = element.Geometry.Controls.Point3d[5].Value;
            }
            else
            {
                left = element.Geometry.PX.Value;
                right = element.Geometry.NX.Value;
                lower = element.Geometry.PY.Value;
                upper = element.Geometry.NY.Value;
                near = element.Geometry.PZ.Value;
                far = element.Geometry.NZ.Value;
            }
            var pxyz = PointUtil.StringToXYZPoint(left);
            var nxyz = PointUtil.StringToXYZPoint(right);
            var pyxz = PointUtil.StringToXYZPoint(lower);
            var nyxz = PointUtil.StringToXYZPoint(upper);
            var pzxy = PointUtil.StringToXYZPoint(near);
            var nzxy = PointUtil.StringToXYZPoint(far);

            // The same file path is resolved again in each helper below, so the version test must
            // pick the same source everywhere. The DWG branch and DettachDWG both build their
            // "_layout" name from this file name.
            var pFilePath = Path.GetFullPath(InterfaceListener.LSE_VERSION > 3.3m ? element.Process.References.FilePath[0].Value : element.Process.FilePath.Value);
            var pFileDir = Path.GetDirectoryName(pFilePath);
            var pFileName = Path.GetFileNameWithoutExtension(pFilePath);
            //綁image轉成剖面
            isSection = GetType(element);
            // In DWG mode no images, Section or named view are created. Only an xref named after
            // the LSE file is attached.
            if (FrmSettings.ImpAsDwg)
            {
                var doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                using var docLock = doc.LockDocument();
                var db = doc.Database;
                // pFileDir is reused to hold the full DWG path. For "C:\\a\\scan.lse" this gives
                // "C:\\a\\scan_layout.dwg", and the xref block is named "scan".
                pFileDir = pFileDir + "\\" + pFileName + "_layout.dwg";
                // p2 holds the negated distances from the left-right midpoint to right, upper and
                // far, and p6 holds the distances to left, lower and near. p7 is their average, so
                // each axis is zero when its pair is equally far from the midpoint. Example: left
                // (0,0,0), right (10,0,0), lower (5,-2,0), upper (5,4,0). The midpoint is (5,0,0),
                // V2 has length 4 and p4 has length 2, so p7.Y = (-4+2)/2 = -1.
                var p1 = (pxyz + nxyz) / 2;
                var V1 = new Vector3d(nxyz - p1);
                var V2 = new Vector3d(nyxz - p1);
                var V3 = new Vector3d(nzxy - p1);
                var p2 = -1 * new Vector3d(V1.Length, V2.Length, V3.Length);
                var p3 = new Vector3d(pxyz - p1);
                var p4 = new Vector3d(pyxz - p1);
                var p5 = new Vector3d(pzxy - p1);
                var p6 = new Vector3d(p3.Length, p4.Length, p5.Length);
                var p7 = (p2 + p6) / 2;
                // The return value is ignored. A missing DWG file leaves nothing attached and
                // shows no message.
                XrefAttachAndInsert(db, pFileDir, new Point3d(p7.X, p7.Y, p7.Z), name: pFileName);
            }
            else
            {
                var db = HostApplicationServices.WorkingDatabase;
                var viewName = element.name + "_View";
                // Re-importing an element whose named view already exists only switches to that
                // view. The early return also skips the UCS step and BringViewForward.
                if (UtilsBricsCAD.IsNamedViewExists(db, viewName))
                {
                    UtilsBricsCAD.SetCurrentView(viewName);
                    return;
                }

                //Insert Images
                InsertImages(element);

                // The section line runs from the right point to the left point. Only these two of
                // the six points define the plane's position.
                var pts = new Point3dCollection
                {
                    new Point3d(nxyz.X, nxyz.Y, nxyz.Z),
                    new Point3d(pxyz.X, pxyz.Y, pxyz.Z),
                };
                // A section uses the Z axis as its vertical direction, so the plane stands upright
                // along the left-right line. A layout uses the Y axis.
                var dir = isSection ? Vector3d.ZAxis : Vector3d.YAxis;

                var section = new Section(pts, dir)
                {
                    Name = element.name,
                    State = SectionState.Plane,
                    Elevation = pxyz.Z,
                };
                var objId = UtilsBricsCAD.PostToDatabase(section);

                var secViewDir = Vector3d.ZAxis;
                // Only sections read back the viewing direction that the Section computed from its
                // points. Layouts keep the Z axis.
                if (isSection)
                {
                    using (Transaction tran = db.TransactionManager.StartTransaction())
                    {
                        Section obj = tran.GetObject(objId, OpenMode.ForRead) as Section;
                        secViewDir = obj.ViewingDirection;
                        tran.Commit();
                    }
                }
                using (ViewTableRecord record = new ViewTableRecord())
                {
                    record.Name = viewName;
                    // These are the same extents as in the DWG branch. Only p2 and p6 are used
                    // here, for the view size.
                    var p1 = (pxyz + nxyz) / 2;
                    var V1 = new Vector3d(nxyz - p1);
                    var V2 = new Vector3d(nyxz - p1);
                    var V3 = new Vector3d(nzxy - p1);
                    var p2 = -1 * new Vector3d(V1.Length, V2.Length, V3.Length);
                    var p3 = new Vector3d(pxyz - p1);
                    var p4 = new Vector3d(pyxz - p1);
                    var p5 = new Vector3d(pzxy - p1);
                    var p6 = new Vector3d(p3.Length, p4.Length, p5.Length);
                    var p7 = (p2 + p6) / 2;
                    // The view is centred on the world origin, not on the sheet. Only its
                    // direction and size come from the element.
                    var center = Point3d.Origin;
                    var secV = center.Add(secViewDir);
                    // Since p2 holds negated lengths, the width is the sum of both half-extents
                    // along X. With left (0,0,0) and right (10,0,0), 5 - (-5) gives 10. The height
                    // is the sum of the distances to lower and upper.
                    double sectionWidth = p6.X - p2.X;
                    double sectionHeight = p6.Y - p2.Y;

                    record.Target = center;
                    record.CenterPoint = Point2d.Origin;
                    // A section looks along the reverse of the Section's viewing direction. A
                    // layout looks along +Z, from the origin toward (0,0,1).
                    record.ViewDirection = isSection ? secV.GetVectorTo(center) : center.GetVectorTo(secV);
                    record.Width = sectionWidth;
                    record.Height = sectionHeight;
                    // Linking the live section lets the named view show the cut from the Section
                    // just posted.
                    record.LiveSection = objId;
                    UtilsBricsCAD.CreateNamedView(record, true);
                }
            }
            // The UCS is named after the LSE file, so importing again with the same file updates
            // that UCS rather than adding one.
            if (GetSettingBuildUCS())
            {
                if (isSection)
                {
                    UCSforSection(element,pFileName);
                }
                else
                {
                    UCSforLayout(element,pFileName);
                }
            }
            UtilsBricsCAD.BringViewForward();
        }

        /// <summary>
        /// Picks a UCS whose axes come from the first tile's edges and whose origin is a corner of
        /// the tile set. The corner depends on which way the left-bottom to right-bottom edge
        /// points in plan.
        /// </summary>
        private static void UCSforSection(LSEElement element, string filename)
        {
            string pLSEFile = Path.GetFullPath(InterfaceListener.LSE_VERSION > 3.3m ? element.Process.References.FilePath[0].Value : element.Process.FilePath.Value);
            if (!File.Exists(pLSEFile))
            {
                MessageBox.Show($"{pLSEFile} does not exist.");
            }
            else
            {
                try
                {
                    #region UCS選型和位置安排
                    string json = File.ReadAllText(pLSEFile);
                    LSE lse = Serializer.Deserialize<LSE>(json);

                    // Only the first sheet or layer is used. An empty tile array makes First()
                    // throw, and the catch below logs it.
                    LSELayerTile[] tiles = InterfaceListener.LSE_VERSION > 3.3m ? lse.Sheets.Sheet[0].Tile : lse.Layer[0].Tile;
                    double minX = double.MaxValue;
                    double minY = double.MaxValue;
                    double maxX = double.MinValue;
                    double maxY = double.MinValue;
                    double minZ = double.MaxValue;

                    Vector3d leftbottom = PointUtil.StringToXYZPoint(tiles.First().CornerLeftBottom);
                    Vector3d leftupper = PointUtil.StringToXYZPoint(tiles.First().CornerLeftUpper);
                    Vector3d rightbottom = PointUtil.StringToXYZPoint(tiles.First().CornerRightBottom);
                    Vector3d rightupper = PointUtil.StringToXYZPoint(tiles.First().CornerRightUpper);
                    Point3d pZero = Point3d.Origin;

                    // X runs along the first tile's bottom edge and Y along its left edge. Their
                    // lengths are the tile size, not unit vectors.
                    Vector3d uXdir = rightbottom - leftbottom;
                    Vector3d uYdir = leftupper - leftbottom;
                    foreach (var tile in tiles)
                    {
                        leftbottom = PointUtil.StringToXYZPoint(tile.CornerLeftBottom);
                        leftupper = PointUtil.StringToXYZPoint(tile.CornerLeftUpper);
                        rightbottom = PointUtil.StringToXYZPoint(tile.CornerRightBottom);
                        rightupper = PointUtil.StringToXYZPoint(tile.CornerRightUpper);
                        // The origin's Z is the lowest left-bottom Z over all tiles.
                        if (minZ > leftbottom.Z) minZ = leftbottom.Z;
                        //找到ucs原點座標
                        if (leftbottom.X < rightbottom.X && leftbottom.Y > rightbottom.Y)
                        {
                            if (minX > leftbottom.X) minX = leftbottom.X;
                            if (maxY < leftbottom.Y) maxY = leftbottom.Y;
                            pZero = new Point3d(minX, maxY, minZ);
                        }
                        else if (leftbottom.X > rightbottom.X && leftbottom.Y < rightbottom.Y)
                        {
                            if (maxX < leftbottom.X) maxX = leftbottom.X;
                            if (minY > leftbottom.Y) minY = leftbottom.Y;
                            pZero = new Point3d(maxX, minY, minZ);
                        }
                        else if (leftbottom.X < rightbottom.X && leftbottom.Y < rightbottom.Y)
                        {
                            if (minX > leftbottom.X) minX = leftbottom.X;
                            if (minY > leftbottom.Y) minY = leftbottom.Y;
                            pZero = new Point3d(minX, minY, minZ);
                        }
                        else if (leftbottom.X > rightbottom.X && leftbottom.Y > rightbottom.Y)
                        {
                            if (maxX < leftbottom.X) maxX = leftbottom.X;
                            if (maxY < leftbottom.Y) maxY = leftbottom.Y;
                            pZero = new Point3d(maxX, maxY, minZ);
                        }
                    }
                    // pZero is the value set by the last tile that matched a branch.
                    NewUCS(pZero, uXdir, uYdir, filename);
                    #endregion

                }
                catch (Exception ex)
                {
                    Log.WriteAsync(ex);
                }
            }
        }

        /// <summary>
        /// For a flat layout the origin is the lowest left-bottom X and Y over all tiles, combined
        /// with the first tile's right-upper Z. The axes come from the first tile's edges, as for
        /// sections.
        /// </summary>
        private static void UCSforLayout(LSEElement element, string filename)
        {
            string pLSEFile = Path.GetFullPath(InterfaceListener.LSE_VERSION > 3.3m ? element.Process.References.FilePath[0].Value : element.Process.FilePath.Value);
            if (!File.Exists(pLSEFile))
            {
                MessageBox.Show($"{pLSEFile} does not exist.");
            }
            else
            {
                try
                {
                    var json = File.ReadAllText(pLSEFile);
                    LSE lse = Serializer.Deserialize<LSE>(json);

                    LSELayerTile[] tiles = InterfaceListener.LSE_VERSION > 3.3m ? lse.Sheets.Sheet[0].Tile : lse.Layer[0].Tile;
                    Vector3d leftbottom = PointUtil.StringToXYZPoint(tiles.First().CornerLeftBottom);
                    Vector3d leftupper = PointUtil.StringToXYZPoint(tiles.First().CornerLeftUpper);
                    Vector3d rightbottom = PointUtil.StringToXYZPoint(tiles.First().CornerRightBottom);
                    Vector3d rightupper = PointUtil.StringToXYZPoint(tiles.First().CornerRightUpper);
                    double minX = double.MaxValue;
                    double minY = double.MaxValue;
                    double maxZ = rightupper.Z;
                    Point3d pZero = Point3d.Origin;

                    Vector3d uXdir = rightbottom - leftbottom;
                    Vector3d uYdir = leftupper - leftbottom;
                    foreach (var tile in tiles)
                    {
                        leftbottom = PointUtil.StringToXYZPoint(tile.CornerLeftBottom);
                        leftupper = PointUtil.StringToXYZPoint(tile.CornerLeftUpper);
                        rightbottom = PointUtil.StringToXYZPoint(tile.CornerRightBottom);
                        rightupper = PointUtil.StringToXYZPoint(tile.CornerRightUpper);

                        if (minX > leftbottom.X) minX = leftbottom.X;
                        if (minY > leftbottom.Y) minY = leftbottom.Y;
                    }
                    // Example: left-bottom corners (2,3) and (-1,7) with a first right-upper Z of
                    // 4 give the origin (-1,3,4).
                    pZero = new Point3d(minX, minY, maxZ);
                    NewUCS(pZero, uXdir, uYdir, filename);
                }
                catch (Exception ex)
                {
                    Log.WriteAsync(ex);
                }
            }
        }

        /// <summary>
        /// UCS creation defaults to on when no settings exist or ObleRaProtocol is off. Only when
        /// ObleRaProtocol is on does BuildUCSOption decide.
        /// </summary>
        private static bool GetSettingBuildUCS()
        {
            SettingInfo s = TELRINEXSettings.ReadSettings();
            if (s == null) return true;
            if (!s.ObleRaProtocol) return true;
            return s.BuildUCSOption;
        }

        /// <summary>
        /// Returns false when the file is missing, when AttachXref returns an invalid id, or when
        /// any step throws; the exception is logged. The reference is scaled by the conversion
        /// factor from the xref's units to the host drawing's insertion units and added to the
        /// current space.
        /// </summary>
        private static bool XrefAttachAndInsert(this Database db, string path, Point3d pos, string name = null)
        {
            bool ret = false;
            if (!File.Exists(path)) return ret;
            if (string.IsNullOrEmpty(name)) name = Path.GetFileNameWithoutExtension(path);
            try
            {
                using (Transaction tran = db.TransactionManager.StartTransaction())
                {
                    ObjectId blkRecId = db.AttachXref(path, name); //加連結
                    if (blkRecId.IsValid)
                    {
                        BlockTableRecord blkRec = (BlockTableRecord)tran.GetObject(blkRecId, OpenMode.ForRead);
                        var factor = UnitsConverter.GetConversionFactor(blkRec.Units, db.Insunits);
                        BlockReference blkRef = new BlockReference(pos, blkRecId);
                        blkRef.ScaleFactors = new Scale3d(factor);
                        BlockTableRecord currSpace = (BlockTableRecord)tran.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                        currSpace.AppendEntity(blkRef);
                        tran.AddNewlyCreatedDBObject(blkRef, true);
                        ret = true;
                    }
                    tran.Commit();
                }
            }
            catch (System.Exception e)
            {
                Log.Write(e.ToString());
            }
            return ret;
        }

        private static void NewUCS(Point3d Origin, Vector3d Xaxis, Vector3d Yaxis, string UcsName)
        {
            Document doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument; //"取得AutoCAD的"文件(外觀)"
            Database db = doc.Database; //"取得AutoCAD的"文件(實體)"中的"資料庫"
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                UcsTable ucsTable = tr.GetObject(db.UcsTableId, OpenMode.ForRead) as UcsTable;
                UcsTableRecord ucsTableRecord;
                if (!ucsTable.Has(UcsName))
                {
                    ucsTableRecord = new UcsTableRecord();
                    ucsTableRecord.Name = UcsName;
                    // The table is opened for read and upgraded only when a record must be added.
                    ucsTable.UpgradeOpen();
                    ucsTable.Add(ucsTableRecord);
                    tr.AddNewlyCreatedDBObject(ucsTableRecord, true);
                }
                else
                {
                    ucsTableRecord = tr.GetObject(ucsTable[UcsName], OpenMode.ForWrite) as UcsTableRecord;
                }

                ucsTableRecord.Origin = Origin;

                ucsTableRecord.XAxis = Xaxis;
                ucsTableRecord.YAxis = Yaxis;

                ViewportTableRecord vptr = tr.GetObject(doc.Editor.ActiveViewportId, OpenMode.ForWrite) as ViewportTableRecord;
                vptr.IconAtOrigin = true;
                vptr.IconEnabled = true;

                // This pushes the viewport changes to the display before the transaction commits.
                doc.Editor.UpdateTiledViewportsFromDatabase();
                tr.Commit();
            }
        }
        /// <summary>
        /// Adds one raster image per tile found in the LSE file. Each image is placed by the tile's
        /// left-bottom corner, with its bottom and left edges as the width and height vectors.
        /// </summary>
        internal static void InsertImages(LSEElement element)
        {
            string pLSEFile = Path.GetFullPath(InterfaceListener.LSE_VERSION > 3.3m ? element.Process.References.FilePath[0].Value : element.Process.FilePath.Value);
            if (!File.Exists(pLSEFile))
            {
                MessageBox.Show($"{pLSEFile} does not exist.");
            }
            else
            {
                try
                {
                    var json = File.ReadAllText(pLSEFile);
                    LSE lse = Serializer.Deserialize<LSE>(json);

                    var directory = Path.GetDirectoryName(pLSEFile);

                    //Insert Images
                    RasterImageDef imageDef = null;
                    bool secondTransaction = false;
                    Document doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    Database db = doc.Database;

                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        ObjectId imageDictId = RasterImageDef.GetImageDictionary(db);
                        if (imageDictId.IsNull)
                        {
                            imageDictId = RasterImageDef.CreateImageDictionary(db);
                        }

                        LSELayerTile[] tiles = InterfaceListener.LSE_VERSION > 3.3m ? lse.Sheets.Sheet[0].Tile : lse.Layer[0].Tile;
                        foreach (var tile in tiles)
                        {
                            // The image dictionary is keyed by file name only. Two tiles with the
                            // same name in different folders share one key, so the second is
                            // skipped.
                            string tileFilePath = Path.GetFileName(tile.FilePath);
                            // Tile paths are resolved relative to the LSE file's folder.
                            string imageSource = Path.GetFullPath(Path.Combine(directory, tile.FilePath));
                            if (!File.Exists(imageSource))
                            {
                                MessageBox.Show($"{imageSource} does not exist.");
                                continue;
                            }
                            DBDictionary imageDict = trans.GetObject(imageDictId, OpenMode.ForRead) as DBDictionary;
                            //Check if image exists in drawing
                            if (imageDict.Contains(tileFilePath))
                            {
                                continue;
                            }

                            RasterImageDef newImageDef = new RasterImageDef
                            {
                                SourceFileName = imageSource
                            };

                            imageDict.UpgradeOpen();
                            ObjectId imageDefId = imageDict.SetAt(tileFilePath, newImageDef);
                            // Loading before the entity is created lets the image take its pixel
                            // data from the file.
                            newImageDef.Load();
                            trans.AddNewlyCreatedDBObject(newImageDef, true);

                            imageDef = newImageDef;
                            secondTransaction = true;

                            BlockTable blockTable;
                            BlockTableRecord modelSpace;
                            blockTable = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                            modelSpace = trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                            var imageLeftbottom = PointUtil.StringToXYZPoint(tile.CornerLeftBottom);
                            var imageLeftupper = PointUtil.StringToXYZPoint(tile.CornerLeftUpper);
                            var imageRightbottom = PointUtil.StringToXYZPoint(tile.CornerRightBottom);
                            var imageRightupper = PointUtil.StringToXYZPoint(tile.CornerRightUpper);
                            using (RasterImage image = new RasterImage())
                            {
                                image.ImageDefId = imageDefId;

                                Vector3d p1 = imageRightbottom - imageLeftbottom;
                                Vector3d p2 = imageLeftupper - imageLeftbottom;
                                Point3d p3 = new Point3d(imageLeftbottom.X, imageLeftbottom.Y, imageLeftbottom.Z);
                                Log.WriteAsync("#InsPt:" + p3 + ",width:" + p1 + ",height:" + p2);
                                // Example: left-bottom (0,0,0), right-bottom (100,0,0) and
                                // left-upper (0,50,0) place a 100 by 50 image flat in the XY plane
                                // at the origin. A tilted edge tilts the image to match.
                                CoordinateSystem3d cDir = new CoordinateSystem3d(p3, p1, p2);
                                image.Orientation = cDir;
                                image.Name = tileFilePath;
                                modelSpace.AppendEntity(image);
                                trans.AddNewlyCreatedDBObject(image, true);
                                image.AssociateRasterDef(imageDef);
                            }
                        }

                        // Only the definition from the last created tile is disposed. The flag
                        // stays false when every tile was missing or already present.
                        if (secondTransaction)
                        {
                            imageDef.Dispose();
                        }
                        trans.Commit();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure shows the full exception text and logs it. Images added before
                    // the failure are not committed, since the transaction is not committed.
                    MessageBox.Show(ex.ToString());
                    Log.WriteAsync(ex);
                }
            }
        }

        /// <summary>
        /// The xref is detached first, even when the LSE file is missing, so a DWG-mode import is
        /// removed in any case. Images, the Section and the named view are only removed when the
        /// file can be read.
        /// </summary>
        internal static void Delete(LSEElement element)
        {
            DettachDWG(element);
            string pLSEFile = Path.GetFullPath(InterfaceListener.LSE_VERSION > 3.3m ? element.Process.References.FilePath[0].Value : element.Process.FilePath.Value);
            if (!File.Exists(pLSEFile))
            {
                MessageBox.Show($"{pLSEFile} does not exist.");
            }
            else
            {
                try
                {
                    var json = File.ReadAllText(pLSEFile);
                    LSE lse = Serializer.Deserialize<LSE>(json);
                    LSELayerTile[] tiles = InterfaceListener.LSE_VERSION > 3.3m ? lse.Sheets.Sheet[0].Tile : lse.Layer[0].Tile;
                    // The raw FilePath values are passed on, which can include folders, while
                    // images were keyed by file name only.
                    IEnumerable<string> tileName = tiles.Select(t => t.FilePath);

                    ImageUtil.Delete(tileName);
                    // The Section carries element.name, and the named view uses the same name plus
                    // "_View", matching what Import created.
                    DeleteView(element.name);
                    UtilsBricsCAD.DeleteNamedView(element.name + "_View");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Erases only the first Section whose name matches exactly. Any later duplicates remain.
        /// </summary>
        internal static void DeleteView(string layoutName)
        {
            var doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                var allSections = UtilsBricsCAD.GetEntities<Section>(tran, db);
                foreach(var section in allSections)
                {
                    if(section.Name == layoutName)
                    {
                        section.UpgradeOpen();
                        section.Erase();
                        break;
                    }
                }
                tran.Commit();
            }
        }

        internal static void DettachDWG(LSEElement element)
        {
            var doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            using var docLock = doc.LockDocument();
            var db = doc.Database;
            using (Transaction tran = db.TransactionManager.StartTransaction())
            {

                // Resolving first lets loaded xrefs report Resolved, so their database file names
                // can be compared.
                db.ResolveXrefs(true, false);
                XrefGraph graph = db.GetHostDwgXrefGraph(true);
                GraphNode root = graph.RootNode;
                // Only direct children of the host drawing are checked, so nested xrefs are not
                // found.
                for (int i = 0; i < root.NumOut; i++)
                {
                    XrefGraphNode Node = root.Out(i) as XrefGraphNode;
                    if (Node.XrefStatus == XrefStatus.Resolved)
                    {
                        BlockTableRecord rec =
                        tran.GetObject(Node.BlockTableRecordId, OpenMode.ForRead)
                        as BlockTableRecord;
                        // This is the same "<LSE file name>_layout" name that Import's DWG branch
                        // attaches, compared by file name without extension.
                        string DWGName = Path.GetFileNameWithoutExtension(InterfaceListener.LSE_VERSION > 3.3m ? element.Process.References.FilePath[0].Value : element.Process.FilePath.Value) + "_layout";
                        string XrefName = Path.GetFileNameWithoutExtension(Node.Database.Filename);
                        if (XrefName == DWGName)
                        {
                            ObjectId id = rec.ObjectId;
                            if (id != ObjectId.Null)
                            {
                                db.DetachXref(id);
                                // Only the first matching xref is detached.
                                break;
                            }
                        }
                    }
                }
                tran.Commit();
            }
        }
    }
}
