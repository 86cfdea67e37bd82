// Stand-in for Android.Net.Uri (Xamarin.Android): holds the text of a file: or content: URI.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string text;

        internal Uri(string uriString)
        {
            text = uriString;
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);
        }

        public override string ToString()
        {
            return text;
        }
    }
}
