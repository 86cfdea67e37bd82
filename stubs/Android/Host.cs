// Stand-in for the Android runtime that hosts the app (Xamarin.Android): the UI thread and its queue,
// activity launch, resource lookup by the app's Resource class, input delivery and a text dump of the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Android
{
    public static class Host
    {
        class Item
        {
            public Action Action;
            public long Due;
            public long Seq;
        }

        // Which launch the posting code belongs to (flows into its tasks); 0 when unknown.
        static readonly AsyncLocal<int> launchOf = new AsyncLocal<int>();
        static int launches;

        static readonly object gate = new object();
        static readonly List<Item> queue = new List<Item>();
        static long seq;
        static Thread uiThread;

        public static readonly List<string> Output = new List<string>();
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<App.Dialog> Dialogs = new List<App.Dialog>();
        public static readonly List<PopupWindow> Popups = new List<PopupWindow>();
        public static long Now { get; private set; }
        public static string NextPickedFile;
        // Permissions asked for and granted since the launch.
        public static readonly HashSet<string> Granted = new HashSet<string>();

        public static Activity CurrentActivity
        {
            get { return Activities.Count > 0 ? Activities[Activities.Count - 1] : null; }
        }

        public static bool IsUiThread
        {
            get { return uiThread == null || Thread.CurrentThread == uiThread; }
        }

        public static void Print(string line)
        {
            lock (Output)
            {
                Output.Add(line);
            }
            Console.WriteLine(line);
        }

        // ---- the UI queue ----

        public static void RunOnUi(Action action)
        {
            if (IsUiThread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        public static void Post(Action action, long delayMs = 0)
        {
            lock (gate)
            {
                int launch = launchOf.Value;
                if (launch != 0 && launch != launches)
                {
                    // Left over from an earlier launch: that app is gone.
                    return;
                }
                queue.Add(new Item { Action = action, Due = Now + Math.Max(0, delayMs), Seq = seq++ });
            }
        }

        static Item TakeDue(long until)
        {
            lock (gate)
            {
                Item best = null;
                foreach (Item i in queue)
                {
                    if (i.Due <= until && (best == null || i.Due < best.Due || (i.Due == best.Due && i.Seq < best.Seq)))
                    {
                        best = i;
                    }
                }
                if (best != null)
                {
                    queue.Remove(best);
                }
                return best;
            }
        }

        static void RunItem(Item item)
        {
            try
            {
                item.Action();
            }
            catch (Exception ex)
            {
                // An exception from queued work is printed and the queue goes on, while on a
                // device an uncaught exception on the main thread ends the app.
                Print("[error] " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        // Runs what is due now; then, while only delayed work is left, moves virtual time on to it
        // (at most maxAdvanceMs in all), so PostDelayed work runs without waiting in real time.
        public static void Pump(long maxAdvanceMs = 5000)
        {
            long limit = Now + maxAdvanceMs;
            int guard = 0;
            while (guard++ < 100000)
            {
                Item item = TakeDue(Now);
                if (item != null)
                {
                    RunItem(item);
                    continue;
                }
                long next;
                lock (gate)
                {
                    if (queue.Count == 0)
                    {
                        return;
                    }
                    next = queue.Min(i => i.Due);
                }
                if (next > limit)
                {
                    return;
                }
                Now = next;
            }
        }

        // Moves virtual time on by ms and runs what falls due on the way.
        public static void Advance(long ms)
        {
            long end = Now + ms;
            Item item;
            while ((item = TakeDue(end)) != null)
            {
                if (item.Due > Now)
                {
                    Now = item.Due;
                }
                RunItem(item);
            }
            Now = end;
        }

        // Thread-pool threads busy with work, not counting the caller; idleBusy is that count at the
        // launch (threads the process around the host holds, e.g. a test runner's).
        static int idleBusy;

        static int Busy()
        {
            int max, available, io;
            ThreadPool.GetMaxThreads(out max, out io);
            ThreadPool.GetAvailableThreads(out available, out io);
            return max - available - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
        }

        // Pumps, and lets work started on other threads (Task.Run, the thread pool) finish and post
        // back, for up to timeoutMs of real time, until no such work runs and nothing has arrived
        // for quietMs.
        public static void Settle(int timeoutMs = 3000, int quietMs = 150)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            DateTime quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                int before;
                lock (gate)
                {
                    before = queue.Count(i => i.Due <= Now);
                }
                if (before > 0)
                {
                    Pump(0);
                    quietSince = DateTime.UtcNow;
                    continue;
                }
                if (Busy() > idleBusy)
                {
                    quietSince = DateTime.UtcNow;
                }
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMs)
                {
                    break;
                }
                Thread.Sleep(10);
            }
            Pump();
        }

        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                Host.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                RunOnUi(() => d(state));
            }
        }

        // ---- start ----

        public static Activity Launch(Type activityType, string dataRoot)
        {
            if (dataRoot != null)
            {
                Directory.CreateDirectory(dataRoot);
                HostEnv.DataRoot = Path.GetFullPath(dataRoot);
            }
            lock (gate)
            {
                queue.Clear();
                launchOf.Value = ++launches;
            }
            idleBusy = Busy();
            lock (Output)
            {
                Output.Clear();
            }
            Activities.Clear();
            Dialogs.Clear();
            Popups.Clear();
            NextPickedFile = null;
            lock (Granted)
            {
                Granted.Clear();
            }
            // The device's culture, as on a tablet sold in the US.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            uiThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            Activity a = (Activity)Activator.CreateInstance(activityType);
            StartActivity(a);
            Settle();
            return a;
        }

        internal static void StartActivity(Activity a)
        {
            Activity previous = CurrentActivity;
            Activities.Add(a);
            a.RunCreate();
            a.RunStart();
            if (previous != null)
            {
                previous.RunStop();
            }
        }

        internal static void FinishActivity(Activity a)
        {
            bool wasTop = a == CurrentActivity;
            if (!Activities.Remove(a))
            {
                return;
            }
            // The finished activity is stopped and destroyed before the one under it starts again,
            // while on Android the one under it resumes first and the finished one is stopped and
            // destroyed after.
            a.RunStop();
            a.RunDestroy();
            if (wasTop && CurrentActivity != null)
            {
                CurrentActivity.RunStart();
            }
        }

        // ---- resources by the app's Resource class ----

        static readonly Dictionary<string, Dictionary<int, string>> names = new Dictionary<string, Dictionary<int, string>>();

        internal static Type AppResourceClass(string nested)
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType("ProLandscapeCompanion.Droid.Resource+" + nested, false);
                if (t != null)
                {
                    return t;
                }
            }
            try
            {
                Assembly asm = Assembly.Load("ProLandscapeCompanion.Droid");
                return asm.GetType("ProLandscapeCompanion.Droid.Resource+" + nested, false);
            }
            catch
            {
                return null;
            }
        }

        static Dictionary<int, string> Names(string nested)
        {
            lock (names)
            {
                Dictionary<int, string> d;
                if (!names.TryGetValue(nested, out d))
                {
                    d = new Dictionary<int, string>();
                    Type t = AppResourceClass(nested);
                    if (t != null)
                    {
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
                        {
                            if (f.FieldType == typeof(int) && !d.ContainsKey((int)f.GetValue(null)))
                            {
                                d[(int)f.GetValue(null)] = f.Name;
                            }
                        }
                    }
                    names[nested] = d;
                }
                return d;
            }
        }

        // The name the app's Resource.<nested> class gives an id, or null.
        public static string ResourceName(string nested, int id)
        {
            string n;
            return Names(nested).TryGetValue(id, out n) ? n : null;
        }

        // The id the app's Resource.<nested> class gives a name (case-insensitive), or 0.
        public static int ResourceId(string nested, string name)
        {
            foreach (KeyValuePair<int, string> p in Names(nested))
            {
                if (p.Value == name)
                {
                    return p.Key;
                }
            }
            foreach (KeyValuePair<int, string> p in Names(nested))
            {
                if (string.Equals(p.Value, name, StringComparison.OrdinalIgnoreCase))
                {
                    return p.Key;
                }
            }
            return 0;
        }

        // The file under Resources/<folder>/ for a drawable or raw id (any extension), or null.
        public static string ResourceFile(int id)
        {
            foreach (string nested in new[] { "Drawable", "Raw", "Mipmap" })
            {
                string n = ResourceName(nested, id);
                if (n == null)
                {
                    continue;
                }
                string dir = Path.Combine(HostEnv.AppDir, "Resources", nested.ToLowerInvariant());
                if (!Directory.Exists(dir))
                {
                    continue;
                }
                foreach (string f in Directory.GetFiles(dir))
                {
                    if (string.Equals(Path.GetFileNameWithoutExtension(f), n, StringComparison.OrdinalIgnoreCase))
                    {
                        return f;
                    }
                }
            }
            return null;
        }

        internal static string IdName(int id)
        {
            return id == 0 ? null : ResourceName("Id", id);
        }

        // ---- finding views ----

        static IEnumerable<View> Roots()
        {
            List<View> roots = new List<View>();
            foreach (App.Dialog d in Dialogs.ToArray().Reverse())
            {
                if (d.IsShowing && d.ContentRoot != null)
                {
                    roots.Add(d.ContentRoot);
                }
            }
            foreach (PopupWindow p in Popups.ToArray().Reverse())
            {
                if (p.IsShowing && !p.Shrunk && p.ContentView != null)
                {
                    roots.Add(p.ContentView);
                }
            }
            if (CurrentActivity != null && CurrentActivity.ContentRoot != null)
            {
                roots.Add(CurrentActivity.ContentRoot);
            }
            return roots;
        }

        static IEnumerable<View> Walk(View v)
        {
            if (v == null || v.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return v;
            ViewGroup g = v as ViewGroup;
            if (g != null)
            {
                if (g is AdapterView)
                {
                    ((AdapterView)g).BuildRows();
                }
                foreach (View c in g.Children.ToArray())
                {
                    foreach (View d in Walk(c))
                    {
                        yield return d;
                    }
                }
            }
        }

        static IEnumerable<View> AllVisible()
        {
            foreach (View r in Roots())
            {
                foreach (View v in Walk(r))
                {
                    yield return v;
                }
            }
        }

        static bool Matches(View v, string key)
        {
            string idName = IdName(v.Id);
            if (idName != null && string.Equals(idName, key, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        // A view by id name, else by class name, else by its text; "KEY[N]" takes the N-th (from 0) of them.
        public static View Find(string key)
        {
            int nth = 0;
            int open = key.LastIndexOf('[');
            if (open > 0 && key.EndsWith("]") && int.TryParse(key.Substring(open + 1, key.Length - open - 2), out nth))
            {
                key = key.Substring(0, open);
            }
            List<View> all = AllVisible().ToList();
            List<Func<View, bool>> tests = new List<Func<View, bool>>
            {
                x => Matches(x, key),
                x => string.Equals(x.GetType().Name, key, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(x.GetType().FullName, key, StringComparison.OrdinalIgnoreCase),
                x => x is TextView && string.Equals(((TextView)x).Text, key, StringComparison.Ordinal),
                x => x is TextView && string.Equals((((TextView)x).Text ?? "").Trim(), key.Trim(), StringComparison.OrdinalIgnoreCase),
                x => x is EditText && string.Equals(x.DumpText(), "(hint: " + key + ")", StringComparison.OrdinalIgnoreCase),
                x => x is ImageView && (string.Equals(x.DumpText(), key, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(x.DumpText(), "@drawable/" + key, StringComparison.OrdinalIgnoreCase))
            };
            foreach (Func<View, bool> test in tests)
            {
                List<View> found = all.Where(test).ToList();
                if (found.Count > 0)
                {
                    return nth < found.Count ? found[nth] : null;
                }
            }
            return null;
        }

        static View Need(string key)
        {
            View v = Find(key);
            if (v == null)
            {
                Print("[host] no view '" + key + "'");
            }
            return v;
        }

        // ---- input ----

        public static bool Click(string key)
        {
            View v = Need(key);
            if (v == null)
            {
                return false;
            }
            RunOnUi(() =>
            {
                View row = v;
                while (row != null && !(row.Parent is AdapterView))
                {
                    if (row.HasClickHandler)
                    {
                        break;
                    }
                    row = row.Parent as View;
                }
                if (row != null && row.Parent is AdapterView && !v.HasClickHandler)
                {
                    AdapterView list = (AdapterView)row.Parent;
                    list.ClickRow(row);
                }
                else
                {
                    v.PerformClick();
                }
            });
            Settle();
            return true;
        }

        public static bool LongClick(string key)
        {
            View v = Need(key);
            if (v == null)
            {
                return false;
            }
            View row = v;
            while (row != null && !(row.Parent is AdapterView))
            {
                row = row.Parent as View;
            }
            if (row == null)
            {
                Print("[host] '" + key + "' is not in a list");
                return false;
            }
            RunOnUi(() => ((AdapterView)row.Parent).LongClickRow(row));
            Settle();
            return true;
        }

        static AdapterView FindList(string listIdOrIndex)
        {
            List<AdapterView> lists = AllVisible().OfType<AdapterView>().ToList();
            int index;
            if (int.TryParse(listIdOrIndex, out index))
            {
                return index >= 0 && index < lists.Count ? lists[index] : null;
            }
            View v = Find(listIdOrIndex);
            return v as AdapterView;
        }

        public static bool PickItem(string listIdOrIndex, int position)
        {
            LegacyBar.Library.Bar.LegacyBar bar = Find(listIdOrIndex) as LegacyBar.Library.Bar.LegacyBar;
            if (bar != null)
            {
                RunOnUi(() => bar.SelectDropDown(position));
                Settle();
                return true;
            }
            AdapterView list = FindList(listIdOrIndex);
            if (list == null)
            {
                Print("[host] no list '" + listIdOrIndex + "'");
                return false;
            }
            RunOnUi(() => list.ClickPosition(position));
            Settle();
            return true;
        }

        public static bool LongPickItem(string listIdOrIndex, int position)
        {
            AdapterView list = FindList(listIdOrIndex);
            if (list == null)
            {
                Print("[host] no list '" + listIdOrIndex + "'");
                return false;
            }
            RunOnUi(() => list.LongClickPosition(position));
            Settle();
            return true;
        }

        public static bool Type(string key, string text)
        {
            View v = Need(key);
            if (v == null)
            {
                return false;
            }
            if (!(v is EditText) && !(v is SearchView))
            {
                // A label: the text field that follows it.
                List<View> all = AllVisible().ToList();
                View field = all.Skip(all.IndexOf(v) + 1).FirstOrDefault(x => x is EditText || x is SearchView);
                v = field ?? v;
            }
            RunOnUi(() =>
            {
                if (v is SearchView)
                {
                    ((SearchView)v).SetQuery(text, false);
                }
                else if (v is TextView)
                {
                    ((TextView)v).Text = text;
                }
            });
            Settle();
            return true;
        }

        public static bool Touch(string key, string action, float x, float y)
        {
            return Touch(key, action, x, y, null, null);
        }

        // With x2, y2 a second finger touches too (a pinch): down, move and up then come as
        // PointerDown, Move and PointerUp with two pointers.
        public static bool Touch(string key, string action, float x, float y, float? x2, float? y2)
        {
            View v = Need(key);
            if (v == null)
            {
                return false;
            }
            MotionEventActions a;
            switch ((action ?? "").ToLowerInvariant())
            {
                case "down": a = MotionEventActions.Down; break;
                case "move": a = MotionEventActions.Move; break;
                case "up": a = MotionEventActions.Up; break;
                case "cancel": a = MotionEventActions.Cancel; break;
                default: Print("[host] touch action is down, move, up or cancel"); return false;
            }
            if (x2.HasValue && y2.HasValue)
            {
                a = a == MotionEventActions.Down ? MotionEventActions.PointerDown : a == MotionEventActions.Up ? MotionEventActions.PointerUp : a;
                MotionEvent two = new MotionEvent(a, x, y, x2.Value, y2.Value, Now);
                RunOnUi(() => DeliverTouch(v, two));
                Settle();
                return true;
            }
            RunOnUi(() => DeliverTouch(v, new MotionEvent(a, x, y, Now)));
            Settle();
            return true;
        }

        // The view gets the touch, unless a parent intercepts it, and what it leaves goes up to its
        // parents (x, y are taken in the target view's coordinates throughout).
        static void DeliverTouch(View target, MotionEvent e)
        {
            // As on a device, a parent that intercepts (asked from the root down) takes the touch.
            List<ViewGroup> parents = new List<ViewGroup>();
            for (ViewGroup g = target.Parent as ViewGroup; g != null; g = g.Parent as ViewGroup)
            {
                parents.Insert(0, g);
            }
            // The touch goes straight to the view named by key, with no hit test, and a parent is
            // asked to intercept again on every event. On Android, once a parent intercepts, the
            // child it takes the touch from gets ACTION_CANCEL and the parent keeps the rest of
            // the gesture.
            foreach (ViewGroup g in parents)
            {
                if (g.OnInterceptTouchEvent(e))
                {
                    target = g;
                    break;
                }
            }
            // Each view up the chain gets the same event with the same x and y, while Android
            // offsets the coordinates into each parent's own space. On Android, a view that turns
            // down a Down gets none of that gesture's later events, but here each event reaches it
            // anew.
            for (View v = target; v != null; v = v.Parent as View)
            {
                if (v.DispatchTouchEvent(e))
                {
                    return;
                }
            }
        }

        public static void Back()
        {
            RunOnUi(() =>
            {
                App.Dialog top = Dialogs.LastOrDefault(d => d.IsShowing);
                if (top != null)
                {
                    top.Cancel();
                    return;
                }
                PopupWindow p = Popups.LastOrDefault(x => x.IsShowing);
                if (p != null && p.Focusable)
                {
                    p.Dismiss();
                    return;
                }
                if (CurrentActivity != null)
                {
                    CurrentActivity.OnBackPressed();
                }
            });
            Settle();
        }

        public static bool Menu(string actionIdName)
        {
            int id;
            if (string.Equals(actionIdName, "home", StringComparison.OrdinalIgnoreCase))
            {
                id = Android.Resource.Id.Home;
            }
            else if (!int.TryParse(actionIdName, out id))
            {
                id = ResourceId("Id", actionIdName);
            }
            if (id == 0 || CurrentActivity == null)
            {
                Print("[host] no menu action '" + actionIdName + "'");
                return false;
            }
            Activity a = CurrentActivity;
            RunOnUi(() => a.OnOptionsItemSelected(a.FindMenuItem(id)));
            Settle();
            return true;
        }

        public static bool DialogButton(string which)
        {
            App.Dialog top = Dialogs.LastOrDefault(d => d.IsShowing);
            if (top == null)
            {
                Print("[host] no dialog open");
                return false;
            }
            bool done = false;
            RunOnUi(() => done = top.PressButton(which));
            if (!done)
            {
                Print("[host] no button '" + which + "'");
            }
            Settle();
            return done;
        }

        public static void PickFile(string path)
        {
            NextPickedFile = path;
        }

        // ---- dump ----

        public static string Dump()
        {
            StringBuilder sb = new StringBuilder();
            foreach (App.Dialog d in Dialogs.Where(x => x.IsShowing))
            {
                sb.AppendLine("dialog: " + d.Describe());
                if (d.ContentRoot != null)
                {
                    DumpView(sb, d.ContentRoot, 1);
                }
            }
            foreach (PopupWindow p in Popups.Where(x => x.IsShowing && !x.Shrunk))
            {
                sb.AppendLine("popup:");
                DumpView(sb, p.ContentView, 1);
            }
            Activity a = CurrentActivity;
            if (a != null)
            {
                sb.AppendLine("activity: " + a.GetType().Name);
                if (a.ContentRoot != null)
                {
                    DumpView(sb, a.ContentRoot, 1);
                }
            }
            return sb.ToString();
        }

        static void DumpView(StringBuilder sb, View v, int depth)
        {
            if (v == null || v.Visibility != ViewStates.Visible)
            {
                return;
            }
            sb.Append(new string(' ', depth * 2));
            sb.Append(v.GetType().Name);
            string idName = IdName(v.Id);
            if (idName != null)
            {
                sb.Append(" #" + idName);
            }
            string text = v.DumpText();
            if (!string.IsNullOrEmpty(text))
            {
                sb.Append(" \"" + text.Replace("\n", "\\n") + "\"");
            }
            sb.AppendLine();
            ViewGroup g = v as ViewGroup;
            if (g != null)
            {
                int shown = 0;
                if (g is AdapterView)
                {
                    ((AdapterView)g).BuildRows();
                }
                foreach (View c in g.Children.ToArray())
                {
                    if (g is AdapterView && shown++ == 50)
                    {
                        sb.AppendLine(new string(' ', depth * 2 + 2) + "... " + (g.ChildCount - 50) + " more rows");
                        break;
                    }
                    DumpView(sb, c, depth + 1);
                }
            }
        }
    }
}
