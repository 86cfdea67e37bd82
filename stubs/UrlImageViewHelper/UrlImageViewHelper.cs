// Stand-in for Algorithms.UrlImageViewHelper (UrlImageViewHelper): loads the image at a URL and shows it on the view.
// http(s) URLs go to the WEB_SERVER setting (scheme and host replaced); without it the view stays as it is.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android;
using Android.Widget;
using SkiaSharp;

namespace Algorithms.UrlImageViewHelper
{
    public class UrlImageViewHelper
    {
        UrlImageViewHelper()
        {
        }

        public static UrlImageViewHelper SetUrlDrawableAsync(TextView view, string url)
        {
            string server = HostEnv.Setting("WEB_SERVER");
            if (server != null)
            {
                Uri uri = new Uri(url);
                string local = "http://" + server + uri.PathAndQuery;
                Task.Run(async () =>
                {
                    try
                    {
                        using (HttpClient client = new HttpClient())
                        {
                            SKBitmap image = SKBitmap.Decode(await client.GetByteArrayAsync(local));
                            if (image != null)
                            {
                                Android.Graphics.Bitmap bitmap = new Android.Graphics.Bitmap(image);
                                Host.Post(() => view.SetBackgroundDrawable(new UrlDrawable(bitmap)));
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            return new UrlImageViewHelper();
        }
    }

    // The loaded image, set as the view's background.
    internal class UrlDrawable : Android.Graphics.Drawables.Drawable
    {
        internal readonly Android.Graphics.Bitmap Bitmap;

        internal UrlDrawable(Android.Graphics.Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        internal override void Draw(SKCanvas canvas, float width, float height)
        {
            canvas.DrawBitmap(Bitmap.Native, new SKRect(0, 0, width, height));
        }
    }
}
