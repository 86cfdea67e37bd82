// Stand-in for Java.Lang.Runnable (Xamarin.Android): runs the Action it was made with.
using System;

namespace Java.Lang
{
    public class Runnable : Object, IRunnable
    {
        private readonly Action action;

        public Runnable(Action handler)
        {
            action = handler;
        }

        public void Run()
        {
            action?.Invoke();
        }
    }
}
