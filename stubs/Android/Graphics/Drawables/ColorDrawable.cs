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
    }
}
