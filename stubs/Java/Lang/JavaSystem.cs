// Stand-in for Java.Lang.JavaSystem (Xamarin.Android): Gc asks the .NET collector.
namespace Java.Lang
{
    public static class JavaSystem
    {
        public static void Gc()
        {
            System.GC.Collect();
        }
    }
}
