/*
 * Holds one color as separate red, green, blue and alpha integer channels.
 */
namespace SinsuiCore.Converter
{
    public class RGBAColor
    {
        public int Red;
        public int Green;
        public int Blue;
        public int Alpha;
    }
}
