/*
 * Forwards points from an external picking source to the BricsCAD command line. Running the
 * command toggles a subscription to InterfaceListener.OnPointPicked and to the active document's
 * CommandWillStart event. Each pick string is parsed and converted to drawing units. It is then
 * either consumed by a running -MTEXT or BOX command, or passed through axis lock or fix, an
 * optional preset Z and an optional two-step XY-then-Z capture, and sent as typed coordinates. All
 * state is static, so settings and partial captures persist across runs until changed.
 */
using System;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Bricscad.Ribbon;
using ELNERIO.Clss;
using TELRINEX.Common;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Logs;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using TELRINEX.Common.Interface;
using System.Windows;
using ResultBuffer = Teigha.DatabaseServices.ResultBuffer;
using System.Globalization;

namespace ELNERIO.Command
{
    class CONNECT_OBLERA : BCADCommand
    {
        /// <summary>
        /// Guards Connect and Disconnect so handlers are attached at most once and the status
        /// passed to Buttons matches.
        /// </summary>
        private static bool _CONNECTED = false;

        internal static bool _Is_LockOrFixX = false;
        internal static bool _Is_LockOrFixY = false;
        internal static bool _Is_LockOrFixZ = false;
        /// <summary>
        /// This Z is forced onto every pick while SetZ is on; SET_Z writes it.
        /// </summary>
        internal static double Z_Coordinate = 0;
        internal static bool _SetZ = false;
        internal static bool _Is_2D = false;
        internal static bool _P_XY_Z = false;


        /// <summary>
        /// Double.MinValue in a component means that axis has no fixed value yet. In fix mode, the
        /// next pick on a flagged axis stores its value here.
        /// </summary>
        static Vector3d FIXED_POINT = new Vector3d(Double.MinValue, Double.MinValue, Double.MinValue);
        static LockOrFix _LockOrFix = LockOrFix.Lock;

        /// <summary>
        /// True while the next two-step pick is the XY pick, false while waiting for the Z pick.
        /// </summary>
        static bool isFirstCoordinate = true;
        /// <summary>
        /// Holds the XY from the first two-step pick until the Z pick completes it.
        /// </summary>
        static Vector3d _vector3D;
        /// <summary>
        /// Counts picks made during BOX: two corner picks, then the height pick, after which it
        /// resets to zero; it also resets when a BOX starts.
        /// </summary>
        static uint count = 0;

        protected override void _RunCommand()
        {

            if (_CONNECTED)
                Disconnect();
            else
                Connect();
          
         

        }

        internal static void Disconnect()
        {
            if (_CONNECTED)
            {
                InterfaceListener.OnPointPicked -= InterfaceListener_OnPointPicked;
                Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.CommandWillStart -= Document_CommandWillStart;
                _CONNECTED = false;
                BCADCommandUtil.WriteMessage("\r\nOblera Disconnected" + "\r\n");
                Buttons.SetConnectStatus(_CONNECTED);
            }
        }

        internal static void Connect()
        {
            if (!_CONNECTED)
            {
                // Removing the handler before adding it keeps a single handler even if one was
                // already attached.
                InterfaceListener.OnPointPicked -= InterfaceListener_OnPointPicked;
                InterfaceListener.OnPointPicked += InterfaceListener_OnPointPicked;
                Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.CommandWillStart -= Document_CommandWillStart;
                Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.CommandWillStart += Document_CommandWillStart;
                _CONNECTED = true;
                BCADCommandUtil.WriteMessage("\r\nOblera Connected" + "\r\n");
                Buttons.SetConnectStatus(_CONNECTED);
            }
        }


        #region === SETTINGS ===

        /// <summary>
        /// Changing the mode clears all three fixed coordinates, so in fix mode the next pick
        /// refills them.
        /// </summary>
        public static LockOrFix LockOrFix
        {
            get
            {
                return _LockOrFix;
            }
            set
            {
                _LockOrFix = value;
                FIXED_POINT = new Vector3d(Double.MinValue, Double.MinValue, Double.MinValue);
            }
        }

        /// <summary>
        /// Toggling the X flag either way clears only the fixed X; Y and Z keep their values.
        /// </summary>
        internal static bool Is_LockOrFixX
        {
            get
            {
                return _Is_LockOrFixX;
            }
            set
            {
                _Is_LockOrFixX = value;
                FIXED_POINT = new Vector3d(Double.MinValue, FIXED_POINT.Y, FIXED_POINT.Z);
            }
        }

        internal static bool Is_LockOrFixY {
            get
            {
                return _Is_LockOrFixY;
            }
            set
            {
                _Is_LockOrFixY = value;
                FIXED_POINT = new Vector3d(FIXED_POINT.X, Double.MinValue, FIXED_POINT.Z);
            }
        }

        internal static bool Is_LockOrFixZ
        {
            get
            {
                return _Is_LockOrFixZ;
            }
            set
            {
                _Is_LockOrFixZ = value;
                FIXED_POINT = new Vector3d(FIXED_POINT.X, FIXED_POINT.Y, Double.MinValue);
            }
        }

        /// <summary>
        /// Toggling copies the current Z_Coordinate into the fixed Z. A fix-mode Z lock then uses
        /// that value instead of capturing one from the next pick.
        /// </summary>
        internal static bool SetZ
        {
            get
            {
                return _SetZ;
            }
            set
            {
                _SetZ = value;
                FIXED_POINT = new Vector3d(FIXED_POINT.X, FIXED_POINT.Y, Z_Coordinate);
            }
        }

        internal static bool Is_2D
        {
            get
            {
                return _Is_2D;
            }
            set
            {
                _Is_2D = value;
            }
        }

        /// <summary>
        /// Turning this on restarts the two-step capture at its XY step.
        /// </summary>
        internal static bool P_XY_Z
        {
            get
            {
                return _P_XY_Z;
            }
            set
            {
                _P_XY_Z = value;
                isFirstCoordinate = value;
            }
        }


        #endregion    

        #region === FUNCTIONALITY ===

        /// <summary>
        /// Lock mode zeroes X. Fix mode stores the first pick's X and passes that pick through,
        /// then puts the stored X on later picks: picks (3,1,1) then (7,2,2) give (3,1,1) and
        /// (3,2,2).
        /// </summary>
        static Vector3d GetPointWithLockedOrFixedX(Vector3d vPoint)
        {
            if (LockOrFix == LockOrFix.Lock)
            {
                vPoint = new Vector3d(0, vPoint.Y, vPoint.Z);
            }
            else
            {
                if (FIXED_POINT.X == Double.MinValue)
                {
                    FIXED_POINT = new Vector3d(vPoint.X, FIXED_POINT.Y, FIXED_POINT.Z);
                    BCADCommandUtil.WriteMessage("Set X fixed is:" + vPoint.X.ToString() + "\r\n");
                }
                else
                {
                    vPoint = new Vector3d(FIXED_POINT.X, vPoint.Y, vPoint.Z);
                }

            }


            return vPoint;
        }

        static Vector3d GetPointWithLockedOrFixedY(Vector3d vPoint)
        {
            if (LockOrFix == LockOrFix.Lock)
            {
                vPoint = new Vector3d(vPoint.X, 0, vPoint.Z);
            }
            else
            {
                if (FIXED_POINT.Y == Double.MinValue)
                {
                    FIXED_POINT = new Vector3d(FIXED_POINT.X, vPoint.Y, FIXED_POINT.Z);
                    BCADCommandUtil.WriteMessage("Set Y fixed is:" + vPoint.Y.ToString() + "\r\n");
                }
                else
                {
                    vPoint = new Vector3d(vPoint.X, FIXED_POINT.Y, vPoint.Z);
                }

            }

            return vPoint;
        }

        static Vector3d GetPointWithLockedOrFixedZ(Vector3d vPoint)
        {
            if (LockOrFix == LockOrFix.Lock)
            {
                vPoint = new Vector3d(vPoint.X, vPoint.Y, 0);
            }
            else
            {
                if (FIXED_POINT.Z == Double.MinValue)
                {
                    FIXED_POINT = new Vector3d(FIXED_POINT.X, FIXED_POINT.Y, vPoint.Z);
                    BCADCommandUtil.WriteMessage("Set Z fixed is:" + vPoint.Z.ToString() + "\r\n");
                }
                else
                {
                    vPoint = new Vector3d(vPoint.X, vPoint.Y, FIXED_POINT.Z);
                }


            }

            return vPoint;
        }

        private static void InterfaceListener_OnPointPicked(string point, LSEElement element)
        {
            General.PlaySound(TELRINEX.Common.Clss.General.SOUND_SUCCESS_FILE);


            // The pick string is treated as meters and scaled to the drawing's units before
            // anything else.
            Vector3d vPoint = PointUtil.StringToXYZPoint(point, true);
            // A pick consumed by a running -MTEXT or BOX uses the converted point as it is,
            // without locks, preset Z or two-step capture.
            if (isOurFunction(vPoint))
                return;

            // Adjustments run in the order X, Y, Z, then preset Z, so SetZ overrides whatever a Z
            // lock or fix produced.
            if (Is_LockOrFixX)
            {
                vPoint = GetPointWithLockedOrFixedX(vPoint);
            }
            if (Is_LockOrFixY)
            {
                vPoint = GetPointWithLockedOrFixedY(vPoint);
            }
            if (Is_LockOrFixZ)
            {
                vPoint = GetPointWithLockedOrFixedZ(vPoint);
            }
            if (SetZ)
            {

                vPoint = new Vector3d(vPoint.X, vPoint.Y, Z_Coordinate);
                BCADCommandUtil.WriteMessage("Z is set to:" + vPoint.Z.ToString() + "\r\n");
            }

            // In two-step capture the first pick must come from a top view and supplies X and Y;
            // the second supplies only Z. For example, picks (10,20,5) then (3,4,7) send 10,20,7,
            // and nothing is sent after the first pick.
            if (P_XY_Z)
            {
                if (isFirstCoordinate)
                {
                    // Compares the pick string with the element's origin string as camera position
                    // and target. A rejected pick leaves the capture waiting for an XY pick.
                    var checkPointIsFromTopView = PointUtil.isPointFromTopView(point, element.Geometry.Origin3d);
                    if (!checkPointIsFromTopView)
                    {
                        System.Windows.Forms.MessageBox.Show("The first point has to be clicked on a Top View");
                        return;
                    }
                    vector3D = new Vector3d(vPoint.X, vPoint.Y, 0);

                    vPoint = vector3D;
                    isFirstCoordinate = false;
                    Log.Write("first coord: " + vector3D.X.ToString() + ", " + vector3D.Y.ToString() + ", " + vector3D.Z.ToString());
                    return;
                }
                else
                {
                    // X and Y come from the stored first pick, so this pick's lock, fix and
                    // preset-Z results survive only in its Z.
                    vector3D = new Vector3d(vector3D.X, vector3D.Y, vPoint.Z);

                    vPoint = vector3D;
                    Log.Write("final coord: " + vector3D.X.ToString() + ", " + vector3D.Y.ToString() + ", " + vector3D.Z.ToString());
                    isFirstCoordinate = true;
                }
            }





            string strPoint = GetPointWithUniFormat(vPoint, GetPointDimension());

            // The trailing space submits the coordinate as input to whatever prompt is active, and
            // the editor then gets a new line.
            BCADCommandUtil.SendCommand(strPoint + " ", "\r\n");
        }

        internal static Vector3d vector3D { get => _vector3D; set => _vector3D = value; }

        /// <summary>
        /// Formats with the current culture, then turns decimal commas into dots so commas can
        /// separate coordinates. In a comma culture, 1,5 / 2 / 3 becomes "1.5,2,3", or "1.5,2" for
        /// 2D.
        /// </summary>
        static string GetPointWithUniFormat(Vector3d vPoint, PointDimension pointDimension)
        {
            string point;


            string strPointX, strPointY, strPointZ;
            if (vPoint.X.ToString().Contains(",") || vPoint.Y.ToString().Contains(",") || vPoint.Z.ToString().Contains(","))
            {
                strPointX = vPoint.X.ToString().Replace(",", ".");
                strPointY = vPoint.Y.ToString().Replace(",", ".");
                strPointZ = vPoint.Z.ToString().Replace(",", ".");
            }
            else
            {
                strPointX = vPoint.X.ToString();
                strPointY = vPoint.Y.ToString();
                strPointZ = vPoint.Z.ToString();
            }

            if (pointDimension == PointDimension.Point2D)
            {
                point = strPointX + "," + strPointY;
            }
            else
            {
                point = strPointX + "," + strPointY + "," + strPointZ;
            }

            return point;
        }

        static PointDimension GetPointDimension()
        {
            return (Is_2D == true) ? PointDimension.Point2D : PointDimension.Point3D;
        }

        /// <summary>
        /// Returns true when the pick was handed to the running command. An exception while reading
        /// CMDNAMES or sending is logged, and the pick falls through to normal handling.
        /// </summary>
        static bool isOurFunction(Vector3d vPoint)
        {
            bool handled = false;
            try
            {
                // -MTEXT, Box
                string currentCommand = Bricscad.ApplicationServices.Application.GetSystemVariable("CMDNAMES").ToString();
                // Only an exact, case-sensitive match of the whole CMDNAMES value is handled.
                switch (currentCommand)
                {
                    case "-MTEXT":
                        // The Z value, rounded to four places in current-culture format and
                        // followed by a newline and a space, becomes input to the -MTEXT prompt.
                        BCADCommandUtil.SendCommand(Math.Round(vPoint.Z, 4).ToString() + "\n" + " ");
                        handled = true;
                        break;
                    case "BOX":
                        BoxFunction(vPoint);
                        handled = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.WriteAsync(" Exception :  " + ex.ToString());
            }

            return handled;
        }

        static void Document_CommandWillStart(object sender, CommandEventArgs e)
        {
            // A BOX cancelled midway leaves picks counted; the next BOX starts at its first corner.
            if (e.GlobalCommandName == "BOX") count = 0;
        }

        /// <summary>
        /// The first two picks send X,Y as the box corners, and the third sends Z as the height;
        /// then the count restarts. Picks (0,0,0), (5,5,0) and (5,5,2) send "0,0", "5,5" and "2".
        /// The invariant culture keeps dots as decimal marks.
        /// </summary>
        static void BoxFunction(Vector3d vPoint)
        {
            count++;
            if (count == 1)
            {
                BCADCommandUtil.SendCommand(vPoint.X.ToString(CultureInfo.InvariantCulture) + "," + vPoint.Y.ToString(CultureInfo.InvariantCulture) + " ");
            }
            else if (count == 2)
            {
                BCADCommandUtil.SendCommand(vPoint.X.ToString(CultureInfo.InvariantCulture) + "," + vPoint.Y.ToString(CultureInfo.InvariantCulture) + " ");
            }
            else
            {
                BCADCommandUtil.SendCommand(vPoint.Z.ToString(CultureInfo.InvariantCulture) + " ");
                count = 0;
            }
        }

        #endregion
    }

}
