// Stand-in for Android.OS.Handler (Xamarin.Android): posts to the host's UI queue in virtual time.
using System;

namespace Android.OS
{
    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper)
        {
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Host.Post(action, delayMillis);
            return true;
        }
    }
}
