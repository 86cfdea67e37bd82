// Stand-in for Android.Graphics.BitmapShader (Xamarin.Android): fills with a bitmap; hands on to
// SKShader.CreateBitmap.
using SkiaSharp;

namespace Android.Graphics
{
    public class BitmapShader : Shader
    {
        public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY)
        {
            Native = SKShader.CreateBitmap(bitmap.Native, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat);
        }
    }
}
