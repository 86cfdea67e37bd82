// Stand-in for Android.Graphics.BitmapFactory (Xamarin.Android): decodes the app's drawable files
// with SkiaSharp; the host finds the file of a resource id.
using SkiaSharp;

namespace Android.Graphics
{
    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            string file = Host.ResourceFile(id);
            if (file == null)
            {
                return null;
            }
            return DecodeFile(file);
        }

        public static Bitmap DecodeFile(string pathName)
        {
            SKBitmap bitmap = System.IO.File.Exists(pathName) ? SKBitmap.Decode(pathName) : null;
            return bitmap == null ? null : new Bitmap(bitmap);
        }
    }
}
