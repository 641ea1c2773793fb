/*
 * Creates a blue line between two points, with optional extended data, and hands it to
 * UtilsBricsCAD.PostToDatabase, returning the id that call gives back.
 */
using System;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Logs;
using Teigha.Colors;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using OpenMode = Teigha.DatabaseServices.OpenMode;
using Transaction = Teigha.DatabaseServices.Transaction;

namespace ELNERIO.Clss
{
    public class LineUtil
    {

        public static ObjectId CreateLine(Point3d startP, Point3d endP, ResultBuffer resultBuffer = null)
        {


            try
            {
                Line ln = new Line(startP, endP);
                ln.Color = Color.FromRgb(0, 0, 255);

                using (Line ln1 = ln)
                {

                    if (resultBuffer != null)
                    {
                        // Extended data is refused unless each application name in the buffer is
                        // registered in the drawing. That failure lands in the catch, which logs
                        // it and returns ObjectId.Null.
                        ln1.XData = resultBuffer;
                    }

                    return UtilsBricsCAD.PostToDatabase(ln1);
                }
            }
            catch (Exception ex)
            {
                Log.WriteAsync(ex);
                return ObjectId.Null;

            }
        }
    }

}
