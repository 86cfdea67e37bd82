// Stand-in for Android.Graphics.Drawables.ColorDrawable (Xamarin.Android): a plain colour background.
namespace Android.Graphics.Drawables
{
    public class ColorDrawable : Drawable
    {
        internal readonly Color Color;

        public ColorDrawable(Color color)
        {
            Color = color;
        }

        internal override void Draw(SkiaSharp.SKCanvas canvas, float width, float height)
        {
            using (SkiaSharp.SKPaint p = new SkiaSharp.SKPaint { Color = Color.ToSK() })
            {
                canvas.DrawRect(0, 0, width, height, p);
            }
        }
    }
}
