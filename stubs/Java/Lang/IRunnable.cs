// Stand-in for Java.Lang.IRunnable (Xamarin.Android): work handed to View.Post.
namespace Java.Lang
{
    public interface IRunnable
    {
        void Run();
    }
}
