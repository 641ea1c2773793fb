/*
 * Tests how points picked in the viewer reach the host through the interface file of a connected
 * session. Picks become command input scaled to drawing units, shaped by the lock, fix, set-Z, 2D
 * and XY-then-Z modes, and feed the marker, model line, projection and wall tools. Each pick is
 * sent through the session, and the test waits for the echoed "> x,y,z" input or for the tool's
 * log line. Sync comes after most mode or unit changes, before the next pick.
 */
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs driven by points picked in the viewer, written to the interface file.
    /// </summary>
    public class ViewerTests
    {
        [Fact]
        public void ConnectedPicksBecomeInputInDrawingUnits()
        {
            using (HostSession host = HostSession.Connected())
            {
                Assert.Contains("RibbonButton ObleRa_CONNECT_OBLERA 'Disconnect'", host.Send("RIBBON").WaitFor("Panel ObleRa_ABOUT"));
                // Before the units change, picks are scaled by 1000, so 1.5 2 0.75 is entered as
                // 1500,2000,750.
                host.Pick("1.5 2 0.75");
                host.WaitFor("> 1500,2000,750");
                // INSUNITS 6 means metres, so the next pick, given in X= Y= Z= form, goes in
                // unscaled.
                host.Send("SETVAR INSUNITS 6");
                host.Sync();
                host.Pick("X=1.5 Y=2 Z=0.75");
                host.WaitFor("> 1.5,2,0.75");
                host.Send("ObleRa_CONNECT_OBLERA");
                host.WaitFor("Oblera Disconnected");
                Assert.Contains("RibbonButton ObleRa_CONNECT_OBLERA 'Connect'", host.Send("RIBBON").WaitFor("Panel ObleRa_ABOUT"));
                // After disconnecting, a pick must not become input; the one-second wait gives it
                // time to arrive before Quit's output is checked for any "> " echo.
                host.Pick("3 4 5");
                Thread.Sleep(1000);
                Assert.DoesNotContain(">", host.Quit());
            }
        }

        [Fact]
        public void PointModesChangeThePicks()
        {
            using (HostSession host = HostSession.Connected())
            {
                // With X locked, the X of the pick is entered as 0.
                host.Send("CLICK LOCK_X");
                host.Sync();
                host.Pick("1.5 2 0.75");
                host.WaitFor("> 0,2000,750");
                // With X unlocked and Y fixed, the first pick sets Y to 2000 and the next pick
                // keeps it, so 3 4 5 becomes 3000,2000,5000.
                host.Send("CLICK LOCK_X", "CLICK btnFixMode", "CLICK LOCK_Y");
                host.Sync();
                host.Pick("1.5 2 0.75");
                host.WaitFor("Set Y fixed is:2000");
                host.WaitFor("> 1500,2000,750");
                host.Pick("3 4 5");
                host.WaitFor("> 3000,2000,5000");
                // SET_Z asks for a Z value, given with a decimal comma as 12,5, which then
                // replaces the pick's Z as 12.5.
                host.Send("CLICK LOCK_Y", "CLICK SET_Z", "12,5");
                host.WaitFor("Enter Z coordinate:");
                host.Sync();
                host.Pick("1.5 2 0.75");
                host.WaitFor("> 1500,2000,12.5");
                // In 2D mode only X and Y are entered; the newline in the wait rules out a third
                // value.
                host.Send("CLICK SET_Z", "CLICK 2D");
                host.Sync();
                host.Pick("1.5 2 0.75");
                host.WaitFor("> 1500,2000\n");
                host.Send("CLICK 2D", "CLICK P_XY_Z");
                host.Sync();
                // In the XY-then-Z mode the entered point takes X and Y from the logged first
                // coordinate and Z from the later pick 9 9 3, scaled to 3000.
                host.Pick("1.5 2 0.75", "1.5 2 30");
                host.WaitForLog("first coord: 1500, 2000, 0");
                host.Pick("9 9 3");
                host.WaitFor("> 1500,2000,3000");
            }
        }

        [Fact]
        public void MtextBoxAndZTextTakeThePicks()
        {
            using (HostSession host = HostSession.Connected())
            {
                host.Send("-MTEXT");
                host.WaitFor("-MTEXT: not in the stand-in");
                // Inside -MTEXT a pick is entered as its Z alone, so 0.75 becomes 750.
                host.Pick("1.5 2 0.75");
                host.WaitFor("-MTEXT input: 750");
                host.WaitFor("-MTEXT ended");
                host.Send("BOX");
                host.WaitFor("BOX: first corner");
                // At the first corner of BOX only X and Y are taken; the empty line sent
                // afterwards ends the command.
                host.Pick("9 9 9");
                host.WaitFor("BOX input: 9000,9000");
                host.Send("");
                host.WaitFor("BOX ended");
                host.Send("BOX");
                host.WaitFor("BOX: first corner");
                host.Pick("0 0 0");
                host.WaitFor("BOX input: 0,0");
                host.Pick("1 2 0");
                host.WaitFor("BOX input: 1000,2000");
                // For the box height only the Z is entered, so 3 becomes 3000.
                host.Pick("5 5 3");
                host.WaitFor("BOX input: 3000");
                host.WaitFor("BOX created");
                // Add text starts -MTEXT, so its pick is taken in the same way.
                host.Send("ObleRa_ADD_TEXT");
                host.WaitFor("-MTEXT: not in the stand-in");
                host.Pick("1 1 1.25");
                host.WaitFor("-MTEXT input: 1250");
            }
        }

        [Fact]
        public void PickedMarkersAreJoinedByABlueLine()
        {
            using (HostSession host = HostSession.Connected())
            {
                host.Send("ObleRa_CREATE_MARKER");
                host.WaitFor("[dialog] MarkerCreation");
                host.Pick("1 2 3");
                // Each pick in the marker dialog logs a marker; the count argument waits for the
                // second one.
                host.WaitForLog("MARKER#");
                host.Pick("4 5 6");
                host.WaitForLog("MARKER#", 2);
                host.Send("");
                host.Sync();
                // Once the dialog is closed, a pick is ordinary input again.
                host.Pick("7 8 9");
                host.WaitFor("> 7000,8000,9000");
                host.Send("BOX", "0,0", "1,1", "1", "LIST");
                string list = host.WaitFor("(end of list)");
                // The handles of the two marker points are taken from the LIST output by their
                // coordinates.
                MatchCollection markers = Regex.Matches(list, @"(\w+) POINT layer=0 color=bylayer \((1000,2000,3000|4000,5000,6000)\)");
                Assert.Equal(2, markers.Count);
                string box = Regex.Match(list, @"(\w+) 3DSOLID").Groups[1].Value;
                // Connecting a marker to the box is refused; the two markers are then joined by a
                // blue line, rgb(0,0,255).
                host.Send("ObleRa_CONNECT_MARKER", box);
                host.WaitFor("The selected object is not a marker.");
                host.Send(markers[0].Groups[1].Value, markers[1].Groups[1].Value, "LIST");
                Assert.Contains("LINE layer=0 color=rgb(0,0,255) (1000,2000,3000) (4000,5000,6000)", host.WaitFor("(end of list)"));
            }
        }

        [Fact]
        public void ModelLinesFromTwoOrThreePicks()
        {
            using (HostSession host = HostSession.Connected())
            {
                host.Send("ObleRa_CREATE_MODELLINE");
                host.WaitFor("[dialog] ModelLinesCreation 'Model lines' | cboLineTypes:  of ByBlock-; ByLayer-; Continuous-Solid line");
                host.Pick("0 0 0");
                host.Pick("1 0 0");
                host.WaitForLog("Model line from 2 points created: True");
                host.Send("rbThreePoints");
                // Waits half a second so that the switch to three points is in effect before the
                // picks.
                Thread.Sleep(500);
                host.Pick("0 0 0");
                host.Pick("1 0 0");
                host.Pick("0 1 0");
                host.WaitForLog("Model line from 3 points created: True");
                host.Send("btnSetLineType");
                // The line type button runs _LT and then restarts the model line command, which
                // reopens the dialog.
                host.WaitFor("> _LT");
                host.WaitFor("> ObleRa_CREATE_MODELLINE");
                host.WaitFor("[dialog] ModelLinesCreation 'Model lines'");
                host.Send("", "LIST");
                string list = host.WaitFor("(end of list)");
                Assert.Equal(3, Regex.Matches(list, @"POINT layer=0 color=bylayer").Count);
                Assert.Contains("LINE layer=0 color=rgb(0,0,255) (1000,0,0) (0,1000,0)", list);
                Assert.Contains("LINE layer=0 color=rgb(0,0,255) (0,1000,0) (0,0,0)", list);
                // The two-point line and the three-point triangle both have an edge from (0,0,0)
                // to (1000,0,0), hence two such lines.
                Assert.Equal(2, Regex.Matches(list, @"LINE layer=0 color=rgb\(0,0,255\) \(0,0,0\) \(1000,0,0\)").Count);
            }
        }

        [Fact]
        public void ModelLinesAreProjectedOnAPickedFace()
        {
            using (HostSession host = HostSession.Connected())
            {
                host.Send("BOX", "0,0", "10000,10000", "3000");
                host.WaitFor("BOX created ");
                // The rest of the "BOX created" line is the handle of the box.
                string box = host.WaitFor("\n").Trim();
                host.Send("ObleRa_CREATE_MODELLINE_PROJECTION");
                host.WaitFor("[dialog] PlaneSelection");
                // The first run is cancelled; the Single check at the end shows that it made no
                // line.
                host.Send("btnCancel", "ObleRa_CREATE_MODELLINE_PROJECTION");
                host.WaitFor("[dialog] PlaneSelection");
                host.Send("");
                host.WaitFor("select a face");
                // On the picked face, picks at Z 0 come out at Z 3000, the top of the 10000 by
                // 10000 by 3000 box, as the LIST shows.
                host.Send(box + " 2");
                host.WaitFor("[dialog] ModelLinesCreation");
                host.Pick("1 1 0");
                host.Pick("2 2 0");
                host.WaitForLog("Model line from 2 points created: True");
                host.Send("", "LIST");
                Assert.Contains("LINE layer=0 color=rgb(0,0,255) (1000,1000,3000) (2000,2000,3000)", host.WaitFor("(end of list)"));
                Assert.Single(Regex.Matches(host.Log, "Model line from"));
            }
        }

        [Fact]
        public void EachPairOfPicksQueuesAWall()
        {
            using (HostSession host = HostSession.Connected())
            {
                // PSOLWIDTH and PSOLHEIGHT give the 200 width and 2500 height that are passed to
                // _POLYSOLID.
                host.Send("SETVAR PSOLWIDTH 200", "SETVAR PSOLHEIGHT 2500", "ObleRa_CREATE_WALL");
                host.WaitFor("[dialog] WallCreation 'Walls'");
                host.Pick("1 1 0");
                host.Pick("4 5 0");
                host.Send("");
                // The picks 1 1 0 and 4 5 0 are 3000 and 4000 apart in X and Y, so the length is
                // sqrt(3000² + 4000²) = 5000.
                host.WaitFor("Wall created: Length=5000 Millimeters.");
                host.WaitFor("> _POLYSOLID\n");
                string wall = host.WaitFor("POLYSOLID ended");
                Assert.Contains("POLYSOLID input: w\n", wall);
                Assert.Contains("POLYSOLID input: 200\n", wall);
                Assert.Contains("POLYSOLID input: 2500\n", wall);
                Assert.Contains("POLYSOLID input: 1000,1000,0\n", wall);
                Assert.Contains("POLYSOLID input: 4000,5000,0\n", wall);
            }
        }
    }
}
