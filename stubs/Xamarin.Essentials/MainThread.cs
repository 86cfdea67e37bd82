// Stand-in for Xamarin.Essentials.MainThread (Xamarin.Essentials): runs the work on the host's UI thread.
using System;
using System.Threading.Tasks;
using Android;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            Host.RunOnUi(action);
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            Host.RunOnUi(async () =>
            {
                try
                {
                    await funcTask();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }
    }
}
