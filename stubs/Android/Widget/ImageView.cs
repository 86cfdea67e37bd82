// Stand-in for Android.Widget.ImageView (Xamarin.Android): draws its bitmap into its bounds
// (stretched for FitXy, else fitted and centred).
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using SkiaSharp;

namespace Android.Widget
{
    public class ImageView : View
    {
        Bitmap bitmap;
        int resource;
        string resourceName;
        ScaleType scaleType = ScaleType.FitCenter;

        public ImageView(Context context) : base(context)
        {
        }

        /// <summary>
        /// The attributes are ignored; Android reads values such as the image source and scale type
        /// from them.
        /// </summary>
        public ImageView(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context)
        {
        }

        public void SetImageBitmap(Bitmap bm)
        {
            bitmap = bm;
            resource = 0;
            resourceName = null;
        }

        public void SetImageResource(int resId)
        {
            resource = resId;
            resourceName = Host.ResourceName("Drawable", resId);
            bitmap = null;
        }

        public void SetScaleType(ScaleType scaleType)
        {
            this.scaleType = scaleType;
        }

        /// <summary>
        /// Empty body; in Android this makes the view resize to keep the image's aspect ratio.
        /// </summary>
        public void SetAdjustViewBounds(bool adjustViewBounds)
        {
        }

        Bitmap Image
        {
            get
            {
                if (bitmap == null && resource != 0)
                {
                    bitmap = BitmapFactory.DecodeResource(Context.Resources, resource);
                    if (bitmap == null)
                    {
                        resource = 0;
                    }
                }
                return bitmap;
            }
        }

        internal override int WrapWidth()
        {
            return Image != null ? Image.Width : 0;
        }

        internal override int WrapHeight()
        {
            return Image != null ? Image.Height : 0;
        }

        internal override string DumpText()
        {
            return resourceName != null ? "@drawable/" + resourceName : null;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            Bitmap b = Image;
            if (b == null || b.Width == 0 || b.Height == 0)
            {
                return;
            }
            float w = Width, h = Height;
            SKRect dest;
            if (scaleType == ScaleType.FitXy)
            {
                dest = new SKRect(0, 0, w, h);
            }
            else
            {
                float scale = System.Math.Min(w / b.Width, h / b.Height);
                float dw = b.Width * scale, dh = b.Height * scale;
                dest = SKRect.Create((w - dw) / 2, (h - dh) / 2, dw, dh);
            }
            using (SKPaint p = new SKPaint { IsAntialias = true })
            {
                canvas.Native.DrawBitmap(b.Native, dest, p);
            }
        }

        /// <summary>
        /// Only two of Android's scale types exist here; others such as CenterCrop are missing.
        /// </summary>
        public enum ScaleType
        {
            FitXy = 1,
            FitCenter = 3
        }
    }
}
