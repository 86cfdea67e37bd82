// Stand-in for Android.Graphics.Shader (Xamarin.Android): holds an SKShader.
using SkiaSharp;

namespace Android.Graphics
{
    public class Shader : Java.Lang.Object
    {
        internal SKShader Native;

        public enum TileMode
        {
            Repeat
        }
    }
}
