/*
 * Deletes raster images from the active drawing by file name. For each name, Delete looks it up in
 * the drawing's image dictionary. It erases every IMAGE entity that refers to the matching
 * definition, then removes the definition's key and erases the definition itself. All of this
 * happens in one transaction that is committed at the end. GetAllImages supplies the entity list
 * by asking the editor to select every IMAGE in the drawing.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using TELRINEX.Common.Clss;
using System;
using System.Collections.Generic;
using System.Linq;
using Teigha.DatabaseServices;

namespace ELNERIO.Clss
{
    static class ImageUtil
    {
        public static void Delete(IEnumerable<string> filePaths)
        {
            Database db = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // A drawing with no image dictionary has nothing to delete, so the method leaves
                // the transaction without committing.
                ObjectId imgDictID = RasterImageDef.GetImageDictionary(db);
                if (imgDictID.IsNull)
                    return;

                DBDictionary imgDict = tr.GetObject(imgDictID, OpenMode.ForRead) as DBDictionary;
                
                ObjectId[] imgIDs = GetAllImages();


                foreach (string filePath in filePaths)
                {
                    // Only the bare name is used as the key, so C:\imgs\plan.png looks up
                    // plan.png. A name repeated in the input is skipped once its key has been
                    // removed.
                    string fileName = System.IO.Path.GetFileName(filePath);
                    if (imgDict.Contains(fileName))
                    {
                        ObjectId imgDefObjID = imgDict.GetAt(fileName);

                        foreach (ObjectId imgId in imgIDs)
                        {
                            RasterImage img = tr.GetObject(imgId, OpenMode.ForRead) as RasterImage;
                            if (img != null)
                            {
                                if (img.ImageDefId == imgDefObjID)
                                {
                                    img.UpgradeOpen();
                                    img.Erase();
                                }
                            }
                        }

                        // The key is removed and the definition erased only after every image
                        // referring to it has been erased.
                        imgDict.UpgradeOpen();
                        imgDict.Remove(imgDefObjID);
                        RasterImageDef imgDef = tr.GetObject(imgDefObjID, OpenMode.ForWrite) as RasterImageDef;
                        imgDef.Erase();

                    }
                }

                tr.Commit();
            }
        }

        public static ObjectId[] GetAllImages()
        {
            var dwg = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = dwg.Editor;
            TypedValue[] acTypValAr =
            {
                 new TypedValue(0, "IMAGE")
             };

            SelectionFilter filter = new SelectionFilter(acTypValAr);
            PromptSelectionResult Result = ed.SelectAll(filter);
            // The array stays empty when reading the selection's value throws, because the catch
            // below ignores that exception.
            ObjectId[] objectIds = new ObjectId[0];
            try
            {
                objectIds = Result.Value.GetObjectIds();
            }
            catch { }


            return objectIds;
        }
        
    }
}
