// Stand-in for the CAD host's colour API (Teigha.Colors).
namespace Teigha.Colors
{
    public enum ColorMethod : byte
    {
        ByLayer = 192,
        ByBlock = 193,
        ByColor = 194,
        ByAci = 195
    }

    public class Color
    {
        private Color(string text) { this.text = text; }

        private readonly string text;

        public static Color FromRgb(byte red, byte green, byte blue) => new Color("rgb(" + red + "," + green + "," + blue + ")");

        /// <summary>
        /// This stub ignores method; Teigha keeps it in the colour.
        /// </summary>
        public static Color FromColorIndex(ColorMethod method, short index) => new Color("aci(" + index + ")");

        public override string ToString() => text;
    }
}
