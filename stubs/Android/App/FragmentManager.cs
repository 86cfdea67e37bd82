// Stand-in for Android.App.FragmentManager and FragmentTransaction (Xamarin.Android): Commit runs the
// transaction at once; the back stack keeps each transaction so popping it reverses it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;

namespace Android.App
{
    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        internal readonly List<Fragment> Added = new List<Fragment>();
        readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();

        internal FragmentManager(Activity activity)
        {
            this.activity = activity;
        }

        public int BackStackEntryCount
        {
            get { return backStack.Count; }
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        public Fragment FindFragmentById(int id)
        {
            return Added.LastOrDefault(f => f.ContainerId == id);
        }

        public bool PopBackStackImmediate()
        {
            if (backStack.Count == 0)
            {
                return false;
            }
            FragmentTransaction t = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            t.Reverse();
            return true;
        }

        public bool PopBackStackImmediate(string name, PopBackStackFlags flags)
        {
            int index = -1;
            if (name != null)
            {
                index = backStack.FindLastIndex(t => t.Name == name);
                if (index < 0)
                {
                    return false;
                }
                if ((flags & PopBackStackFlags.Inclusive) == 0)
                {
                    index++;
                }
            }
            else if ((flags & PopBackStackFlags.Inclusive) == 0)
            {
                index = backStack.Count - 1;
            }
            else
            {
                index = 0;
            }
            if (index < 0 || index >= backStack.Count)
            {
                return false;
            }
            while (backStack.Count > index)
            {
                PopBackStackImmediate();
            }
            return true;
        }

        internal void PushBack(FragmentTransaction t)
        {
            backStack.Add(t);
        }

        // ---- moving fragments ----

        internal void AddFragment(Fragment f, int containerId)
        {
            f.ContainerId = containerId;
            f.Activity = activity;
            Added.Add(f);
            f.OnCreate(null);
            ViewGroup container = containerId != 0 ? activity.FindViewById(containerId) as ViewGroup : null;
            f.View = f.OnCreateView(activity.LayoutInflater, container, null);
            if (f.View != null && container != null)
            {
                container.AddView(f.View);
            }
            f.OnActivityCreated(null);
            f.State = 1;
            if (activity.State == 2)
            {
                Start(f);
            }
        }

        void Start(Fragment f)
        {
            if (f.State != 1 && f.State != 3)
            {
                return;
            }
            f.OnStart();
            f.OnResume();
            f.State = 2;
        }

        internal void RemoveFragment(Fragment f)
        {
            if (!Added.Remove(f))
            {
                return;
            }
            if (f.State == 2)
            {
                f.OnPause();
                f.OnStop();
            }
            f.OnDestroyView();
            if (f.View != null && f.View.Parent is ViewGroup)
            {
                ((ViewGroup)f.View.Parent).RemoveView(f.View);
            }
            f.OnDestroy();
            f.View = null;
            f.State = 0;
        }

        internal void MoveAll()
        {
            foreach (Fragment f in Added.ToArray())
            {
                Start(f);
            }
        }

        internal void PauseAll()
        {
            foreach (Fragment f in Added.ToArray())
            {
                if (f.State == 2)
                {
                    f.OnPause();
                    f.OnStop();
                    f.State = 3;
                }
            }
        }

        internal void DestroyAll()
        {
            foreach (Fragment f in Added.ToArray())
            {
                RemoveFragment(f);
            }
        }

        internal void CreateOptionsMenus(IMenu menu, MenuInflater inflater)
        {
            foreach (Fragment f in Added.ToArray())
            {
                if (f.HasMenu)
                {
                    f.OnCreateOptionsMenu(menu, inflater);
                }
            }
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item)
        {
            foreach (Fragment f in Added.ToArray())
            {
                if (f.HasMenu && f.OnOptionsItemSelected(item))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        class Op
        {
            public bool Add;
            public int ContainerId;
            public Fragment Fragment;
        }

        readonly FragmentManager manager;
        readonly List<Op> ops = new List<Op>();
        readonly List<Op> done = new List<Op>();
        bool addToBackStack;
        internal string Name;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// The transit is ignored in this stub, while Android uses it to pick the transition
        /// animation.
        /// </summary>
        public FragmentTransaction SetTransition(FragmentTransit transit)
        {
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            addToBackStack = true;
            Name = name;
            return this;
        }

        /// <summary>
        /// The fragments to remove are taken from the container at the moment Replace is called,
        /// while Android picks them when the transaction runs.
        /// </summary>
        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            foreach (Fragment f in manager.Added.Where(x => x.ContainerId == containerViewId))
            {
                ops.Add(new Op { Add = false, ContainerId = containerViewId, Fragment = f });
            }
            ops.Add(new Op { Add = true, ContainerId = containerViewId, Fragment = fragment });
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            if (fragment != null)
            {
                ops.Add(new Op { Add = false, ContainerId = fragment.ContainerId, Fragment = fragment });
            }
            return this;
        }

        /// <summary>
        /// This stub runs the operations at once and always returns 0. Android's commit schedules
        /// them to run later and returns the back stack entry id, or a negative number when the
        /// transaction was not added to the back stack.
        /// </summary>
        public int Commit()
        {
            foreach (Op op in ops)
            {
                if (op.Add)
                {
                    manager.AddFragment(op.Fragment, op.ContainerId);
                }
                else if (manager.Added.Contains(op.Fragment))
                {
                    manager.RemoveFragment(op.Fragment);
                }
                else
                {
                    continue;
                }
                done.Add(op);
            }
            if (addToBackStack)
            {
                manager.PushBack(this);
            }
            return 0;
        }

        internal void Reverse()
        {
            for (int i = done.Count - 1; i >= 0; i--)
            {
                Op op = done[i];
                if (op.Add)
                {
                    manager.RemoveFragment(op.Fragment);
                }
                else
                {
                    manager.AddFragment(op.Fragment, op.ContainerId);
                }
            }
        }
    }

    public enum FragmentTransit
    {
        FragmentOpen = 4097
    }

    [Flags]
    public enum PopBackStackFlags
    {
        Inclusive = 1
    }
}
