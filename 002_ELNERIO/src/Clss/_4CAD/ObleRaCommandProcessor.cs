/*
 * Routes an element to the importer for its type and implements the point-cloud importer. Insert
 * and Delete switch on element.type: layout and section both go to SectionImport, cloudexport to
 * PointCloudImport, vectorizergroup to VectorizerImport and merger to MergerImport, and any other
 * type shows a message box. PointCloudImport loads a supported point-cloud file by sending a
 * PC:LoadPCloud AutoLISP expression with a unit code to the command line. Its Delete erases the
 * entries of the drawing's point-cloud extension dictionary in one transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


using Bricscad.ApplicationServices;
using Bricscad.EditorInput;

using ELNERIO.Clss;
using TELRINEX.Common.Logs;
using ELNERIO.Clss._4CAD;

using TELRINEX.Common.Interface;
using Teigha.Runtime;
using Teigha.DatabaseServices;

namespace ELNERIO.Clss._4CAD
{
    /// <summary>
    /// Insert and Delete use the same type mapping, so an element is removed by the importer that
    /// created it.
    /// </summary>
    static class ObleRaCommandProcessor
    {
        internal static void Insert(LSEElement element)
        {
            // Type strings are compared exactly, so a value differing only in case falls to the
            // default branch.
            switch (element.type)
            {
                case "layout":
                    SectionImport.Import(element);
                    break;
                case "section":
                    SectionImport.Import(element);
                    break;
                case "cloudexport":
                    PointCloudImport.Import(element);
                    break;
                case "vectorizergroup":
                    VectorizerImport.Import(element);
                    break;
                case "merger":
                    MergerImport.Import(element);
                    break;
                default:
                    System.Windows.Forms.MessageBox.Show("Not implemented", System.Windows.Forms.Application.ProductName);
                    break;
            }
        }

        internal static void Delete(LSEElement element)
        {
            switch (element.type)
            {
                case "layout":
                    SectionImport.Delete(element);
                    break;
                case "section":
                    SectionImport.Delete(element);
                    break;
                case "cloudexport":
                    PointCloudImport.Delete(element);
                    break;
                case "vectorizergroup":
                    VectorizerImport.Delete(element);
                    break;
                case "merger":
                    MergerImport.Delete(element);
                    break;
                default:
                    System.Windows.Forms.MessageBox.Show("Not implemented", System.Windows.Forms.Application.ProductName);
                    break;
            }
        }
    }

    /// <summary>
    /// Extended point cloud excentions
    /// </summary>
    static class PointCloudImport
    {
        /// <summary>
        /// Import point cloud extention
        /// </summary>
        /// <param name="element"></param>
        internal static void Import(LSEElement element)
        {
            // Only FormatException is caught here; any other exception goes back to the caller.
            try
            {
                // For versions up to 3.3 the export unit is not read, and E, the code GetCADUnit
                // gives for meter, is used.
                string unit = "E";
                if (InterfaceListener.LSE_VERSION > 3.3m)
                {
                    unit = GetCADUnit(element.Export.unit);
                }
                string file = InterfaceListener.LSE_VERSION > 3.3m ? element.Process.References.FilePath[0].Value : element.Process.FilePath.Value;
                // The extension is the text after the last dot, so scan.e57 gives e57. A path with
                // no dot yields the whole string, which then fails the support check.
                string fileExtension = file.Split('.').Last();
                // The file type is supported
                if (IsPointCloudTypeSupported(fileExtension))
                {

                    // Execute Insert Point Cloud command
                    string insertCMD = @"(PC:LoadPCloud """ + file.Replace("\\", "\\\\").Replace("\"", "\\\"") + @""" """ + unit + @""" ""BricsCAD"") ";
                    BCADCommandUtil.SendCommand(insertCMD, "");
                    UtilsBricsCAD.BringViewForward();
                }
            }
            catch (FormatException ex)
            {
                Log.WriteAsync("Caught FormatException." + ex);
            }
            
        }
        /// <summary>
        /// Get cad unit by cloud unit.
        /// </summary>
        /// <param name="unit">Unit from cloud.</param>
        /// <returns>CAD unit value.</returns>
        private static string GetCADUnit(string unit)
        {
            // Maps cloud units to single-letter unit codes for the load command; both foot kinds
            // map to "F", and yard and any unlisted unit give "Y".
            switch (unit)
            {
                case "meter": { unit = "E"; } break;
                case "centimeter": { unit = "C"; } break;
                case "millimeter": { unit = "L"; } break;
                case "inch": { unit = "I"; } break;
                case "ft": { unit = "F"; } break;
                case "usft": { unit = "F"; } break;
                case "yard": { unit = "Y"; } break;
                default: { unit = "Y"; } break;
            }
            return unit;
        }
        /// <summary>
        /// Correpond supported types by file.
        /// </summary>
        /// <param name="type">File extension.</param>
        /// <returns>True if match supported, otherwise false.</returns>
        private static bool IsPointCloudTypeSupported(string type)
        {
            // List of supported extion
            string supportedTypes = "E57, LAS, PTS, PTX, RCP, RCS, BPT";
            // If extension equals to one supportes return true
            if (supportedTypes.Split(new[] { ", " }, StringSplitOptions.None).Contains(type.ToUpper()))
                return true;
            else
            {
                // Reached when the upper-cased extension matches nothing in the list, so las and
                // LAS would both have passed the check above. The message lists the supported
                // types, and the caller then loads nothing.
                BCADCommandUtil.WriteMessage("Point Cloud Type not supported: " + type);
                BCADCommandUtil.WriteMessage("\nSupported types: " + supportedTypes + "\n");
                return false;
            }
        }
        /// <summary>
        /// Delete point cloud extention
        /// </summary>
        /// <param name="element"></param>
        internal static void Delete(LSEElement element)
        {
            // The element is not consulted here: every entry of the point-cloud extension
            // dictionary is erased, not only the entries that belong to this element.
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                ObjectIdCollection acObjIdColl = null;

                DBDictionary nodDict = null;

                DBDictionary ptDict = null;
                try
                {
                    acObjIdColl = new();

                    // Get the dictionary containing the point cloud reactors
                    nodDict = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
                    // A drawing without that dictionary has nothing to erase and just commits an
                    // empty transaction.
                    if (nodDict.Contains("ACAD_POINTCLOUD_EX_DICT"))
                    {
                        ptDict = (DBDictionary)transaction.GetObject(nodDict.GetAt("ACAD_POINTCLOUD_EX_DICT"), OpenMode.ForRead);

                        // Find all the point cloud reactors included in the dictionary
                        foreach (DBDictionaryEntry item in ptDict)
                        {
                            // Ids are gathered first and erased afterwards, so the dictionary is
                            // not modified while it is being enumerated.
                            acObjIdColl.Add(item.Value);
                        }

                        // Erase the found reactors
                        if (acObjIdColl.Count > 0)
                        {
                            foreach (ObjectId acOid in acObjIdColl)
                            {
                                DBObject o = transaction.GetObject(acOid, OpenMode.ForWrite);
                                o.Erase();
                            }
                            // Now let's try to purge all the unreferenced objects
                            database.Purge(acObjIdColl);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Errors are logged and swallowed. The commit below still runs, so objects
                    // erased before the failure stay erased.
                    Log.WriteAsync("Erro to removing Point Cloud Files at XREFs panel. + " + ex);
                }
                finally
                {
                    // The id collection is disposed whether or not an exception occurred.
                    if (null != acObjIdColl)
                        acObjIdColl.Dispose();
                }

                transaction.Commit();
            }
        }
    }
}
