// Stand-in for Android.OS.Process (Xamarin.Android): KillProcess never ends the host, it prints a line.
namespace Android.OS
{
    public static class Process
    {
        public static int MyPid()
        {
            return System.Environment.ProcessId;
        }

        public static void KillProcess(int pid)
        {
            Host.Print("[process] kill " + pid + " (the host keeps running)");
        }
    }
}
