using System.IO;
using System.Text.RegularExpressions;
using TELRINEX.Common.Clss;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Elements the viewer exports, inserted and deleted through ObleRaCommandProcessor as the
    /// browser palette does, on files that the tests write.
    /// </summary>
    public class ImportTests
    {
        /// <summary>
        /// Two 5 by 3 tiles lie side by side in the plane y = 0 and together span x from 0 to 10,
        /// the span of the sections' first two control points.
        /// </summary>
        private const string TILES = "<Tile FilePath=\"t1.png\" CornerLeftBottom=\"0 0 0\" CornerLeftUpper=\"0 0 3\" CornerRightBottom=\"5 0 0\" CornerRightUpper=\"5 0 3\"/>"
            + "<Tile FilePath=\"t2.png\" CornerLeftBottom=\"5 0 0\" CornerLeftUpper=\"5 0 3\" CornerRightBottom=\"10 0 0\" CornerRightUpper=\"10 0 3\"/>";

        /// <summary>
        /// Real PNG bytes, read once from the test output's Resources folder, for the image files
        /// the tests need.
        /// </summary>
        private static readonly byte[] PNG = File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, "Resources", "img", "about.png"));

        /// <summary>
        /// Starts the host with the browser stand-in and the settings, and sends the elements.
        /// </summary>
        private static void Receive(HostSession host, SettingInfo settings, string elements, string last, string version = "3.4")
        {
            // The settings are changed in place and written before Start, so the host starts with
            // the session's interface file.
            settings.InterfacePath = host.InterfaceFile;
            host.WriteSettings(settings);
            host.Start(browser: true);
            host.Write(elements, version);
            // Only the last uuid is awaited, so the test relies on the elements of one message
            // being reported in order.
            host.WaitFor("Received " + last);
        }

        private static string Data(HostSession host, string name, string content = null)
        {
            // Files go beside the interface file, inside the session's root folder, which
            // HostSession.Dispose deletes.
            string path = Path.Combine(Path.GetDirectoryName(host.InterfaceFile), name);
            if (content != null) File.WriteAllText(path, content);
            else File.WriteAllBytes(path, PNG);
            return path;
        }

        private static string List(HostSession host)
        {
            // WaitFor returns only the output after its previous match, so each call yields just
            // the listing for this LIST.
            return host.Send("LIST").WaitFor("(end of list)");
        }

        [Fact]
        public void SectionAsImagesGetsItsViewOnceAndIsDeleted()
        {
            using (HostSession host = new HostSession())
            {
                string tiles = Data(host, "Section1.lse", "<LSE version=\"3.4\"><Sheets><Sheet>" + TILES + "</Sheet></Sheets></LSE>");
                Data(host, "t1.png");
                Data(host, "t2.png");
                // ImportAsDwg false takes the image path. The six control points match, in order,
                // the PX to NZ points of the 3.3 form used for Section3.
                Receive(host, new SettingInfo { ImportAsDwg = false }, "<Element type=\"section\" uuid=\"s1\" name=\"Section1\"><Geometry><Controls><Point3d>0 0 0</Point3d><Point3d>10 0 0</Point3d><Point3d>5 0 -1</Point3d>"
                    + "<Point3d>5 0 4</Point3d><Point3d>5 -1 0</Point3d><Point3d>5 1 0</Point3d></Controls></Geometry><Process><References><FilePath>" + tiles + "</FilePath></References></Process></Element>", "s1");
                host.Send("BROWSER_INSERT", "s1");
                // Waiting for the restored view makes sure the insert has finished before LIST is
                // sent.
                host.WaitFor("View Section1_View restored");
                string list = List(host);
                Assert.Contains("IMAGE layer=0 color=bylayer name=t1.png", list);
                // Each image takes its origin from CornerLeftBottom and its axes from corner
                // differences. For t2, u = (10,0,0) − (5,0,0) = (5,0,0) and v = (5,0,3) − (5,0,0)
                // = (0,0,3), in metres and not scaled.
                Assert.Contains("IMAGE layer=0 color=bylayer name=t2.png def=(14) at (5,0,0) u=(5,0,0) v=(0,0,3)", list);
                Assert.Contains("SECTION layer=0 color=bylayer name=Section1 state=Plane (10,0,0) (0,0,0) viewing=(0,1,0)", list);
                Assert.Contains("Section1_View direction=(0,-1,0)", list);
                // This origin line matches t1's corner and axes; the layout test, with
                // BuildUCSOption off, expects no origin= at all.
                Assert.Contains("Section1 origin=(0,0,0) x=(5,0,0) y=(0,0,3)", list);
                host.Send("BROWSER_INSERT", "s1");
                host.WaitFor("View Section1_View restored");
                // A second insert of the same section still leaves two images, not four.
                Assert.Equal(2, Regex.Matches(List(host), " IMAGE ").Count);
                host.Send("BROWSER_IMAGE_COPIED", "BROWSER_DELETE", "s1");
                list = List(host);
                // After the delete nothing of the section may remain, not even the raster image
                // definitions.
                Assert.DoesNotContain(" IMAGE ", list);
                Assert.DoesNotContain("SECTION", list);
                Assert.DoesNotContain("Section1_View", list);
                Assert.DoesNotContain("RasterImageDef", list);
            }
        }

        [Fact]
        public void OlderLayoutReadsItsLayerTilesAndKeepsTheUcsOff()
        {
            using (HostSession host = new HostSession())
            {
                string tiles = Data(host, "Layout1.lse", "<LSE version=\"3.3\"><Layer><Tile FilePath=\"t1.png\" CornerLeftBottom=\"0 0 0\" CornerLeftUpper=\"0 3 0\" CornerRightBottom=\"5 0 0\" CornerRightUpper=\"5 3 0\"/></Layer></LSE>");
                Data(host, "t1.png");
                // Version 3.3 messages carry the six points as PX to NZ, and the tiles in a Layer
                // element instead of Sheets.
                Receive(host, new SettingInfo { ImportAsDwg = false, ObleRaProtocol = true, BuildUCSOption = false }, "<Element type=\"layout\" uuid=\"l1\" name=\"Layout1\"><Geometry><PX>0 0 0</PX><NX>10 0 0</NX><PY>5 -2 0</PY><NY>5 6 0</NY><PZ>5 0 -1</PZ><NZ>5 0 1</NZ></Geometry>"
                    + "<Process><FilePath>" + tiles + "</FilePath></Process></Element>", "l1", "3.3");
                host.Send("BROWSER_INSERT", "l1");
                host.WaitFor("View Layout1_View restored");
                string list = List(host);
                Assert.Contains("IMAGE layer=0 color=bylayer name=t1.png def=(12) at (0,0,0) u=(5,0,0) v=(0,3,0)", list);
                Assert.Contains("SECTION layer=0 color=bylayer name=Layout1", list);
                // Width 10 is NX.x − PX.x = 10 − 0, and height 8 is NY.y − PY.y = 6 − (−2).
                Assert.Contains("Layout1_View direction=(0,0,1) width=10 height=8", list);
                Assert.DoesNotContain("origin=", list);
            }
        }

        [Fact]
        public void SectionAsDwgIsAttachedScaledAndDetached()
        {
            using (HostSession host = new HostSession())
            {
                string tiles = Data(host, "Section2.lse", "<LSE version=\"3.4\"><Sheets><Sheet>" + TILES + "</Sheet></Sheets></LSE>");
                Data(host, "Section2_layout.dwg", "drawing");
                // A default SettingInfo takes the drawing path here, so the test needs ImportAsDwg
                // to default to true. The Section2_layout.dwg file beside the tiles is the drawing
                // expected as the xref.
                Receive(host, new SettingInfo(), "<Element type=\"section\" uuid=\"s2\" name=\"Section2\"><Geometry><Controls><Point3d>0 0 0</Point3d><Point3d>10 0 0</Point3d><Point3d>5 -2 0</Point3d><Point3d>5 6 0</Point3d><Point3d>5 0 -1</Point3d><Point3d>5 0 1</Point3d></Controls></Geometry>"
                    + "<Process><References><FilePath>" + tiles + "</FilePath></References></Process></Element>", "s2");
                // No wait follows the insert; the LIST sent next is expected to be handled after
                // it.
                host.Send("BROWSER_INSERT", "s2");
                string list = List(host);
                // The xref points at the layout drawing in the tiles' folder and is declared in
                // metres, and the insert below scales it by 1000.
                Assert.Contains("Section2 \n    xref " + Path.GetDirectoryName(tiles) + "/Section2_layout.dwg units=Meters", list);
                Assert.Contains("INSERT layer=0 color=bylayer block=Section2 at (0,-2,0) scale=1000", list);
                host.Send("BROWSER_DELETE", "s2");
                list = List(host);
                Assert.DoesNotContain("INSERT", list);
                Assert.DoesNotContain("xref", list);
                string older = Data(host, "Section3.lse", "<LSE version=\"3.3\"><Layer>" + TILES + "</Layer></LSE>");
                Data(host, "Section3_layout.dwg", "drawing");
                host.Write("<Element type=\"section\" uuid=\"s3\" name=\"Section3\"><Geometry><PX>0 0 0</PX><NX>10 0 0</NX><PY>5 0 -1</PY><NY>5 0 4</NY><PZ>5 -1 0</PZ><NZ>5 1 0</NZ></Geometry>"
                    + "<Process><FilePath>" + older + "</FilePath></Process></Element>", "3.3");
                host.WaitFor("Received s3");
                host.Send("BROWSER_INSERT", "s3");
                // With BuildUCSOption at its default, the 3.3 section gets the same origin line as
                // Section1, taken from its first Layer tile.
                Assert.Contains("Section3 origin=(0,0,0) x=(5,0,0) y=(0,0,3)", List(host));
                host.Send("BROWSER_DELETE", "s3");
                list = List(host);
                Assert.DoesNotContain("xref", list);
                // Deleting both sections must leave no xref and print no Document locked message.
                Assert.DoesNotContain("Document locked", list);
            }
        }

        [Fact]
        public void PointCloudIsLoadedByTheLispCommandAndCleared()
        {
            using (HostSession host = new HostSession())
            {
                string cloud = Data(host, "scan.e57", "cloud");
                // Three clouds: an e57 in millimetres, an xyz in metres, and a las path in yards
                // that exists nowhere on disk.
                Receive(host, new SettingInfo(), "<Element type=\"cloudexport\" uuid=\"c1\"><Process><References><FilePath>" + cloud + "</FilePath></References></Process><Export unit=\"millimeter\"/></Element>"
                    + "<Element type=\"cloudexport\" uuid=\"c2\"><Process><References><FilePath>" + Data(host, "scan.xyz", "cloud") + "</FilePath></References></Process><Export unit=\"meter\"/></Element>"
                    + "<Element type=\"cloudexport\" uuid=\"c3\"><Process><References><FilePath>C:\\scans\\site.las</FilePath></References></Process><Export unit=\"yard\"/></Element>", "c3");
                host.Send("BROWSER_INSERT", "c1");
                // The cloud is loaded by a typed Lisp call, and millimetre gives the unit letter L
                // here.
                host.WaitFor("> (PC:LoadPCloud \"" + cloud + "\" \"L\" \"BricsCAD\")");
                host.Send("BROWSER_INSERT", "c2");
                // An xyz file gets this message instead of the Lisp call.
                host.WaitFor("Point Cloud Type not supported: xyz");
                host.Send("BROWSER_INSERT", "c3");
                // The backslashes of C:\scans\site.las are doubled inside the Lisp string and yard
                // gives Y; the missing file does not stop the call.
                host.WaitFor("> (PC:LoadPCloud \"C:\\\\scans\\\\site.las\" \"Y\" \"BricsCAD\")");
                host.Send("BROWSER_CLOUD_ATTACHED", "BROWSER_DELETE", "c1");
                Assert.Contains("ACAD_POINTCLOUD_EX_DICT 11 DBDictionary \n  ACAD_VISUALSTYLE", List(host));
            }
        }

        [Fact]
        public void VectorizerGroupLinesOnTheirOwnLayer()
        {
            using (HostSession host = new HostSession())
            {
                // The geometry text ends with </Element>, so each concatenation below forms one
                // whole element; lines refer to points by their id attribute.
                string geometry = "<Geometry><Point3d id=\"1\">0 0 0</Point3d><Point3d id=\"2\">1 0 0</Point3d><Point3d id=\"3\">1 1 0</Point3d>"
                    + "<Group><Line pref1=\"1\" pref2=\"2\"/><Line pref1=\"2\" pref2=\"3\"/></Group></Geometry></Element>";
                Receive(host, new SettingInfo(), "<Element type=\"vectorizergroup\" uuid=\"v1\" name=\"Group1\">" + geometry + "<Element type=\"vectorizergroup\" uuid=\"v2\" name=\"Group2\">" + geometry
                    + "<Element type=\"vectorizergroup\" uuid=\"v3\" name=\"Group/3\">" + geometry, "v3");
                host.Send("BROWSER_INSERT", "v1");
                string list = List(host);
                Assert.Contains("Group1 color=aci(1)", list);
                Assert.Contains("Vectorizer", list);
                // Coordinates are scaled by 1000, so 1 becomes 1000, and each line carries the
                // Vectorizer name and its uuid in xdata.
                Assert.Contains("LINE layer=Group1 color=rgb(0,0,255) (0,0,0) (1000,0,0) xdata=(1001,Vectorizer)(1000,v1)", list);
                Assert.Contains("LINE layer=Group1 color=rgb(0,0,255) (1000,0,0) (1000,1000,0) xdata=(1001,Vectorizer)(1000,v1)", list);
                Assert.Contains("Current layer: Group1", list);
                // v1 is inserted a second time before its delete, and the delete must still remove
                // all its lines and its layer.
                host.Send("BROWSER_INSERT", "v2", "BROWSER_INSERT", "v3", "BROWSER_INSERT", "v1", "BROWSER_DELETE", "v1");
                host.WaitFor("Layer 'Group1' have been deleted.");
                list = List(host);
                Assert.DoesNotContain("Group1", list);
                Assert.DoesNotContain("(1000,v1)", list);
                // No line tagged v3 is expected at all, although v3, named Group/3, was inserted.
                Assert.DoesNotContain("(1000,v3)", list);
                // v2's two lines stay on their own layer Group2.
                Assert.Equal(2, Regex.Matches(list, @"LINE layer=Group2 .*\(1000,v2\)").Count);
                Assert.DoesNotContain("Document locked", list);
            }
        }

        [Fact]
        public void MergerImageSpansItsShape()
        {
            using (HostSession host = new HostSession())
            {
                string image = Data(host, "merged.png");
                Receive(host, new SettingInfo(), "<Element type=\"merger\" uuid=\"m1\"><Geometry><Shape><Point3d u=\"0\" v=\"0\"/><Point3d u=\"2\" v=\"0\"/><Point3d u=\"2\" v=\"1\"/><Point3d u=\"0\" v=\"1\"/></Shape></Geometry>"
                    + "<Process><References><FilePath>" + image + "</FilePath></References></Process></Element><Element type=\"pdf\" uuid=\"x1\"/>", "x1");
                host.Send("BROWSER_INSERT", "m1");
                // The image spans the shape's u and v ranges, 0 to 2 and 0 to 1, scaled by 1000 to
                // u=(2000,0,0) and v=(0,1000,0).
                Assert.Contains("IMAGE layer=0 color=bylayer name=merged.png def=(12) at (0,0,0) u=(2000,0,0) v=(0,1000,0)", List(host));
                host.Send("BROWSER_DELETE", "m1");
                Assert.DoesNotContain("merged.png", List(host));
                // The pdf element serves as the awaited last uuid and is expected to open a Not
                // implemented message box.
                host.Send("BROWSER_INSERT", "x1");
                host.WaitFor("[dialog] MessageBoxForm 'CadHost' | Not implemented");
            }
        }
    }
}
