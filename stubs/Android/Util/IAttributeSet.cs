// Stand-in for Android.Util.IAttributeSet (Xamarin.Android): the XML attributes of an inflated view.
namespace Android.Util
{
    public interface IAttributeSet
    {
    }
}
