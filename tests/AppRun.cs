using System;
using System.IO;
using Android;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using Xunit;

// The tests share the program's static state (App, MainActivity, the host), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the program as a new user does: MainActivity launched in the stand-in host on a fresh data root.
    /// </summary>
    static class AppRun
    {
        public static string Root;

        /// <summary>
        /// Launches MainActivity. With activated set, the try then begins behind the licence check by
        /// setting App.bCanRun itself, as shared/design.md says; nothing in the program sets it.
        /// </summary>
        public static void Start(bool activated = false)
        {
            Root = Path.Combine(Path.GetTempPath(), "plc-" + Guid.NewGuid().ToString("N"));
            App.bCanRun = false;
            App.bFirstRun = true;
            App.bPermissionsRun = false;
            App.Settings = new AppSettings();
            MainActivity.designList = null;
            MainActivity.designView = null;
            MainActivity.homeView = null;
            MainActivity.presentationList = null;
            MainActivity.planView = null;
            Host.Launch(typeof(MainActivity), Root);
            App.bCanRun = activated;
        }

        /// <summary>Everything the program printed since the launch.</summary>
        public static string Output
        {
            get
            {
                lock (Host.Output)
                {
                    return string.Join("\n", Host.Output);
                }
            }
        }
    }
}
