// Stand-in for Android.App.Fragment and ListFragment (Xamarin.Android): the fragment manager moves them
// through their lifecycle and puts the view from OnCreateView into the container view.
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
        internal int State;    // 0 new, 1 created (view made), 2 started/resumed, 3 stopped
        internal int ContainerId;
        internal bool HasMenu;

        public Fragment()
        {
        }

        public Activity Activity { get; internal set; }

        public View View { get; internal set; }

        public Resources Resources
        {
            // With no activity set, this throws NullReferenceException, while Android throws
            // IllegalStateException for a fragment that is not attached.
            get { return Activity.Resources; }
        }

        public void SetHasOptionsMenu(bool hasMenu)
        {
            HasMenu = hasMenu;
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }
    }

    public class ListFragment : Fragment
    {
        ListView listView;
        IListAdapter adapter;

        public ListView ListView
        {
            get { return listView; }
        }

        public IListAdapter ListAdapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                if (listView != null)
                {
                    listView.Adapter = value;
                }
            }
        }

        /// <summary>
        /// This stub returns a bare ListView, while Android's ListFragment returns a layout that
        /// holds the list along with its progress and empty views.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            listView = new ListView(inflater.Context);
            listView.Adapter = adapter;
            listView.ItemClick += (s, e) => OnListItemClick(listView, e.View, e.Position, e.Id);
            return listView;
        }

        public virtual void OnListItemClick(ListView l, View v, int position, long id)
        {
        }
    }
}
