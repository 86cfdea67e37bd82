// Stand-in for Android.Widget.Toast (Xamarin.Android): Show prints "[toast] text".
namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Duration is ignored; Android times the toast by it.
        /// </summary>
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Host.Print("[toast] " + (text ?? "").Replace("\r", "").Replace("\n", " "));
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }
}
