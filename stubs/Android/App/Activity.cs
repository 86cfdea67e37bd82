// Stand-in for Android.App.Activity (Xamarin.Android): runs its lifecycle under the host, holds the content
// view tree, the fragment manager, the options menu and the window; results and permission answers come
// back through the host's UI queue.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Activity : Context
    {
        FragmentManager fragmentManager;
        Window window;
        MenuInflater menuInflater;
        Menu menu;
        internal FrameLayout ContentRoot;
        internal int State;    // 0 new, 1 created, 2 started/resumed, 3 stopped, 4 destroyed

        public Activity()
        {
        }

        public FragmentManager FragmentManager
        {
            get { return fragmentManager ?? (fragmentManager = new FragmentManager(this)); }
        }

        public Window Window
        {
            get { return window ?? (window = new Window()); }
        }

        public MenuInflater MenuInflater
        {
            get { return menuInflater ?? (menuInflater = new MenuInflater(this)); }
        }

        public LayoutInflater LayoutInflater
        {
            get { return LayoutInflater.FromContext(this); }
        }

        public ScreenOrientation RequestedOrientation { get; set; }

        // ---- lifecycle, run by the host ----

        internal void RunCreate()
        {
            ContentRoot = new FrameLayout(this);
            ContentRoot.LayoutParameters = new ViewGroup.LayoutParams(HostEnv.ScreenWidth, HostEnv.ScreenHeight);
            OnCreate(null);
            State = 1;
        }

        internal void RunStart()
        {
            OnStart();
            State = 2;
            FragmentManager.MoveAll();
            OnResume();
            if (menu == null)
            {
                menu = new Menu(this);
                OnCreateOptionsMenu(menu);
                FragmentManager.CreateOptionsMenus(menu, MenuInflater);
            }
        }

        internal void RunStop()
        {
            if (State != 2)
            {
                return;
            }
            OnPause();
            FragmentManager.PauseAll();
            OnStop();
            State = 3;
        }

        internal void RunDestroy()
        {
            FragmentManager.DestroyAll();
            OnDestroy();
            State = 4;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        public virtual void OnBackPressed()
        {
            if (FragmentManager.BackStackEntryCount > 0)
            {
                FragmentManager.PopBackStackImmediate();
                return;
            }
            Finish();
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return FragmentManager.DispatchOptionsItemSelected(item);
        }

        // ---- content ----

        public void SetContentView(int layoutResID)
        {
            SetContentView(LayoutInflater.Inflate(layoutResID, null));
        }

        public void SetContentView(View view)
        {
            ContentRoot.RemoveAllViews();
            ContentRoot.AddView(view);
        }

        public View FindViewById(int id)
        {
            return ContentRoot != null ? ContentRoot.FindViewById(id) : null;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        internal IMenuItem FindMenuItem(int id)
        {
            IMenuItem item = menu != null ? menu.FindItem(id) : null;
            return item ?? new MenuItem(this, id, 0, null);
        }

        // ---- threads, activities, permissions ----

        public void RunOnUiThread(Action action)
        {
            Host.RunOnUi(action);
        }

        public void Finish()
        {
            Host.RunOnUi(() => Host.FinishActivity(this));
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Host.Print("[intent] " + intent.Describe());
            // Instead of starting the intent's activity as Android does, this stub answers at once
            // from the file set by pickfile, and with Canceled when none is set; each picked file
            // is used once.
            string picked = Host.NextPickedFile;
            if (picked != null)
            {
                Host.NextPickedFile = null;
                Intent data = new Intent(intent.Action, Android.Net.Uri.FromFile(new Java.IO.File(picked)));
                if (intent.Action == Intent.ActionOpenDocumentTree)
                {
                    // A picked folder comes back as a tree URI of external storage ("primary:PATH").
                    string id = "primary:" + System.IO.Path.GetRelativePath(Android.OS.Environment.ExternalStorageDirectory.Path, picked);
                    data = new Intent(intent.Action, new Android.Net.Uri("content://com.android.externalstorage.documents/tree/" + System.Uri.EscapeDataString(id)));
                }
                data.Flags = ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission;
                Host.Post(() => OnActivityResult(requestCode, Result.Ok, data));
            }
            else
            {
                Host.Post(() => OnActivityResult(requestCode, Result.Canceled, null));
            }
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Every permission is answered as granted without asking, unlike Android, which asks
            // the user and can report a denial.
            Permission[] granted = new Permission[permissions.Length];
            lock (Host.Granted)
            {
                Host.Granted.UnionWith(permissions);
            }
            Host.Post(() => OnRequestPermissionsResult(requestCode, permissions, granted));
        }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        static Application current;

        public static Android.Content.Context Context
        {
            // Gives the running activity when there is one, unlike Xamarin.Android, where this is
            // the application's context.
            get { return (Android.Content.Context)Host.CurrentActivity ?? (current ?? (current = new Application())); }
        }
    }
}
