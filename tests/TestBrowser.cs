using System.Collections.Concurrent;
using Bricscad.ApplicationServices;
using ELNERIO.Clss;
using ELNERIO.Clss._4CAD;
using TELRINEX;
using TELRINEX.Common.Interface;
using Teigha.DatabaseServices;
using Teigha.Runtime;

namespace Tests
{
    /// <summary>
    /// Loaded into the host beside the plug-in, in place of the browser palette (WPF, which Mono
    /// cannot show): it keeps the elements the viewer sends and inserts or deletes one, named by
    /// its uuid, as the palette's buttons do.
    /// </summary>
    public class TestBrowser : IExtensionApplication
    {
        private static readonly ConcurrentDictionary<string, LSEElement> elements = new ConcurrentDictionary<string, LSEElement>();

        public void Initialize()
        {
            InterfaceListener.OnNewElement += element =>
            {
                if (!LicenseValidator.IsValid) return;
                elements[element.uuid] = element;
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nReceived " + element.uuid + "\n");
            };
        }

        public void Terminate()
        {
        }

        [CommandMethod("BROWSER_INSERT")]
        public static void Insert()
        {
            ObleRaCommandProcessor.Insert(elements[Application.DocumentManager.MdiActiveDocument.Editor.GetString(new Bricscad.EditorInput.PromptStringOptions("uuid:")).StringResult]);
        }

        [CommandMethod("BROWSER_DELETE")]
        public static void Delete()
        {
            ObleRaCommandProcessor.Delete(elements[Application.DocumentManager.MdiActiveDocument.Editor.GetString(new Bricscad.EditorInput.PromptStringOptions("uuid:")).StringResult]);
        }

        /// <summary>
        /// Stands for a point cloud that the load command attached: an entry in the drawing's
        /// point cloud dictionary.
        /// </summary>
        [CommandMethod("BROWSER_CLOUD_ATTACHED")]
        public static void CloudAttached()
        {
            Database database = Application.DocumentManager.MdiActiveDocument.Database;
            DBDictionary named = (DBDictionary)database.TransactionManager.StartTransaction().GetObject(database.NamedObjectsDictionaryId, OpenMode.ForWrite);
            DBDictionary clouds = new DBDictionary();
            named.SetAt("ACAD_POINTCLOUD_EX_DICT", clouds);
            clouds.SetAt("scan", new DBDictionary());
        }

        /// <summary>
        /// Stands for the user copying the first image in the drawing: a second image of the same
        /// definition.
        /// </summary>
        [CommandMethod("BROWSER_IMAGE_COPIED")]
        public static void ImageCopied()
        {
            Database database = Application.DocumentManager.MdiActiveDocument.Database;
            Transaction transaction = database.TransactionManager.StartTransaction();
            BlockTableRecord space = (BlockTableRecord)transaction.GetObject(database.CurrentSpaceId, OpenMode.ForWrite);
            RasterImage image = (RasterImage)transaction.GetObject(ImageUtil.GetAllImages()[0], OpenMode.ForRead);
            space.AppendEntity(new RasterImage { ImageDefId = image.ImageDefId, Orientation = image.Orientation, Name = image.Name });
        }
    }
}
