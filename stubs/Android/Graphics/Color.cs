// Stand-in for Android.Graphics.Color (Xamarin.Android): an ARGB value; hands on to SKColor.
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        internal Color(int argb)
        {
            this.argb = argb;
        }

        public static Color Argb(int alpha, int red, int green, int blue)
        {
            return new Color((alpha & 0xff) << 24 | (red & 0xff) << 16 | (green & 0xff) << 8 | (blue & 0xff));
        }

        public static Color Transparent { get { return new Color(0); } }
        public static Color Black { get { return Argb(255, 0, 0, 0); } }
        public static Color Blue { get { return Argb(255, 0, 0, 255); } }
        public static Color Gray { get { return Argb(255, 128, 128, 128); } }
        public static Color Green { get { return Argb(255, 0, 128, 0); } }
        public static Color LightGray { get { return Argb(255, 211, 211, 211); } }
        public static Color White { get { return Argb(255, 255, 255, 255); } }
        public static Color WhiteSmoke { get { return Argb(255, 245, 245, 245); } }

        internal SKColor ToSK()
        {
            return new SKColor((uint)argb);
        }
    }
}
