/*
 * Reads a Z value from the command line into CONNECT_OBLERA.Z_Coordinate, but only while preset Z
 * is on there. A comma is taken as the decimal mark before parsing with English rules.
 */
using Bricscad.EditorInput;
using ELNERIO.Clss;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Logs;
using System;
using System.Linq;
using System.Text;
using TELRINEX.Common.Interface;
using System.Windows;
using System.Globalization;
using Bricscad.ApplicationServices;
using Teigha.Geometry;
using Teigha.DatabaseServices;

namespace ELNERIO.Command
{
    class SET_Z : BCADCommand
    {
        public double Z_Coordinate = 0;
        string coord;
        protected override void _RunCommand()
        {
            if (CONNECT_OBLERA.SetZ)
            {
                try
                {
                    var doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    PromptStringOptions pStrOpts = new PromptStringOptions("Enter Z coordinate: ");
                    PromptResult pStrRes = doc.Editor.GetString(pStrOpts);
                    coord = pStrRes.StringResult;
                    // Only the first two comma-separated parts are kept, so "1,5" becomes "1.5"
                    // and "1,5,9" also becomes "1.5".
                    if (pStrRes.StringResult.Contains(","))
                    {
                        string[] coords = pStrRes.StringResult.Split(',');
                        coord = coords[0] + "." + coords[1];
                    }

                    CultureInfo ci = CultureInfo.CreateSpecificCulture("en");
                    Z_Coordinate = Convert.ToDouble(coord, ci);

                    // The value is written straight to the field, not through the SetZ property.
                    // An already fixed Z on CONNECT_OBLERA therefore keeps its old value, while
                    // preset-Z picks use the new one.
                    CONNECT_OBLERA.Z_Coordinate = Z_Coordinate;
                }
                catch (FormatException e)
                {
                    // Unparsable input is logged, and the previous Z stays in place.
                    Log.WriteAsync("Caught FormatException." + e);
                }
            }

        }
    }


}
