/*
 * Turns point strings into vectors in drawing units. StringToXYZPoint parses three space-separated
 * numbers, either bare or as key=value tokens. It then rounds them with roundP3d and scales them
 * with UnitConvert, which treats the input as meters. isPointFromTopView builds on it to test
 * whether a camera position lies straight along Z from its target.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Logs;
using System;
using System.Globalization;
using Teigha.DatabaseServices;
using Teigha.Geometry;


namespace ELNERIO.Clss
{
    public class PointUtil
    {
        /// <summary>
        /// Convert point string (XYZ) to Vector3d
        /// This method take a string of X, Y and Z and create Vector3d using that. 
        /// </summary>
        /// <param name="line">String of point X,Y and Z</param>
        /// <returns>New Vector3d</returns>
        public static Vector3d StringToXYZPoint(string line, bool unitConvert = false)
        {
            // Splitting on single spaces gives three tokens for both "1.5 2 3" and "X=1.5 Y=2
            // Z=3". Fewer tokens are only logged; the index error that follows is caught below and
            // leaves the vector at (0,0,0).
            string[] pointArray = line.Split(' ');
            if (pointArray.Length < 3)
            {

                Log.WriteAsync("StringToXYZPoint:line is not valid (" + line + ")");
            }
            Vector3d vectorPoint = default(Vector3d);
            try
            {

                // Only the first token is checked for '='. In that case each token's text after
                // its '=' is parsed with the invariant culture.
                if (pointArray[0].Contains("="))
                {
                    vectorPoint = new Vector3d(double.Parse(pointArray[0].Split('=')[1], CultureInfo.InvariantCulture), double.Parse(pointArray[1].Split('=')[1], CultureInfo.InvariantCulture), double.Parse(pointArray[2].Split('=')[1], CultureInfo.InvariantCulture));
                }
                else
                {
                    vectorPoint = new Vector3d(double.Parse(pointArray[0], CultureInfo.InvariantCulture), double.Parse(pointArray[1], CultureInfo.InvariantCulture), double.Parse(pointArray[2], CultureInfo.InvariantCulture));
                }
            }
            catch (Exception ex)
            {
                Log.WriteAsync(ex);
            }

            // Rounding happens before unit conversion, so the four places apply to meters:
            // 1.234567 becomes 1.2346, then 1234.6 in a millimeter drawing.
            vectorPoint = roundP3d(vectorPoint);
            vectorPoint = UnitConvert(vectorPoint, unitConvert);


            return vectorPoint;
        }

        public static Vector3d roundP3d(Vector3d point, int roundingDecimal = 4)
        {
            return new Vector3d(Math.Round(point.X, roundingDecimal), Math.Round(point.Y, roundingDecimal), Math.Round(point.Z, roundingDecimal));
        }

        public static Vector3d UnitConvert(Vector3d point, bool unitConvert = false)
        {

            double conv = 1;
            if (unitConvert == true)
            {
                Database baseDb = HostApplicationServices.WorkingDatabase;
                // The factor converts from meters to the working drawing's INSUNITS, for example
                // 1000 for millimeters. When unitConvert is false it stays 1.
                conv = UnitsConverter.GetConversionFactor(UnitsValue.Meters, baseDb.Insunits);
            }

            return point.MultiplyBy(conv);
        }

        public static Point3d FromVector(Vector3d vector)
        {
            return new Point3d(vector.X, vector.Y, vector.Z);
        }

        public static bool isPointFromTopView(string Point, string Origin)
        {
            Vector3d CameraPosition = StringToXYZPoint(Point, true);
            Vector3d CameraTarget = StringToXYZPoint(Origin, true);

            // Uses exact equality: position and target must share X and Y after the same rounding
            // and scaling, which means the view looks straight along Z.
            return CameraPosition.X == CameraTarget.X && CameraPosition.Y == CameraTarget.Y;
        }
    }
}
