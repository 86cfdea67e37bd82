// Stand-in for Android.App.Dialog and AlertDialog (Xamarin.Android): showing one prints
// "[dialog] title / message / buttons"; the host presses its buttons and finds views in its content.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        Window window;
        bool created;
        internal FrameLayout ContentRoot;
        internal string TitleText;
        bool cancelable = true;

        public Dialog(Context context)
        {
            Context = context;
            ContentRoot = new FrameLayout(context);
            ContentRoot.LayoutParameters = Window.Attributes;
        }

        /// <summary>
        /// The theme id is ignored in this stub, while Android applies that theme to the dialog's
        /// window.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context)
        {
        }

        public Context Context { get; }

        public Window Window
        {
            get { return window ?? (window = new Window { Owner = this }); }
        }

        public bool IsShowing { get; private set; }

        public event EventHandler DismissEvent;

        public event EventHandler CancelEvent;

        public void SetTitle(string title)
        {
            TitleText = title;
        }

        public void SetContentView(int layoutResID)
        {
            SetContentView(LayoutInflater.FromContext(Context).Inflate(layoutResID, null));
        }

        public void SetContentView(View view)
        {
            ContentRoot.RemoveAllViews();
            ContentRoot.AddView(view);
        }

        public void AddContentView(View view, ViewGroup.LayoutParams lp)
        {
            ContentRoot.AddView(view, lp);
        }

        public View FindViewById(int id)
        {
            return ContentRoot.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)ContentRoot.FindViewById(id);
        }

        public void SetCancelable(bool flag)
        {
            cancelable = flag;
        }

        /// <summary>
        /// This stub's body is empty, so the flag has no effect, while Android uses it to decide
        /// whether a touch outside the window cancels the dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual void Show()
        {
            if (IsShowing)
            {
                return;
            }
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
            IsShowing = true;
            Host.Dialogs.Remove(this);
            Host.Dialogs.Add(this);
            OnStart();
            Host.Print("[dialog] " + Describe());
        }

        public void Hide()
        {
            IsShowing = false;
        }

        public virtual void Dismiss()
        {
            bool was = Host.Dialogs.Remove(this);
            if (!was)
            {
                return;
            }
            IsShowing = false;
            OnStop();
            if (DismissEvent != null)
            {
                DismissEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// When the dialog is set not cancelable, this stub neither raises CancelEvent nor
        /// dismisses. Android's public cancel runs whatever that flag says, because the flag only
        /// governs the back key and touches outside the window.
        /// </summary>
        internal void Cancel()
        {
            if (cancelable)
            {
                if (CancelEvent != null)
                {
                    CancelEvent(this, EventArgs.Empty);
                }
                Dismiss();
            }
        }

        internal virtual string Describe()
        {
            return (TitleText ?? GetType().Name) + " /  / ";
        }

        internal virtual bool PressButton(string which)
        {
            foreach (View v in AllViews(ContentRoot))
            {
                Button b = v as Button;
                if (b != null && v.Visibility == ViewStates.Visible && string.Equals((b.Text ?? "").Trim(), which.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return b.PerformClick();
                }
            }
            return false;
        }

        static IEnumerable<View> AllViews(View v)
        {
            yield return v;
            ViewGroup g = v as ViewGroup;
            if (g != null)
            {
                foreach (View c in g.Children.ToArray())
                {
                    foreach (View d in AllViews(c))
                    {
                        yield return d;
                    }
                }
            }
        }
    }

    public class AlertDialog : Dialog
    {
        internal string Message;
        internal readonly Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons = new Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        internal AlertDialog(Context context) : base(context)
        {
        }

        // Builds the dialog's content: title, message and the buttons.
        internal void Build()
        {
            LinearLayout box = new LinearLayout(Context);
            box.Orientation = Orientation.Vertical;
            if (TitleText != null)
            {
                box.AddView(new TextView(Context) { Text = TitleText });
            }
            if (Message != null)
            {
                box.AddView(new TextView(Context) { Text = Message });
            }
            foreach (int which in new[] { -2, -1 })
            {
                if (Buttons.ContainsKey(which))
                {
                    Button b = new Button(Context) { Text = Buttons[which].Key };
                    int w = which;
                    b.Click += (s, e) => Press(w);
                    box.AddView(b);
                }
            }
            SetContentView(box);
        }

        void Press(int which)
        {
            EventHandler<DialogClickEventArgs> h = Buttons[which].Value;
            if (h != null)
            {
                h(this, new DialogClickEventArgs());
            }
            Dismiss();
        }

        internal override string Describe()
        {
            string message = Message ?? "";
            string buttons = string.Join(", ", new[] { -1, -2 }.Where(w => Buttons.ContainsKey(w)).Select(w => Buttons[w].Key));
            return (TitleText ?? "") + " / " + message.Replace("\n", " ") + " / " + buttons;
        }

        internal override bool PressButton(string which)
        {
            string w = which.Trim().ToLowerInvariant();
            int code = w == "positive" ? -1 : w == "negative" ? -2 : 0;
            if (code != 0 && Buttons.ContainsKey(code))
            {
                Press(code);
                return true;
            }
            foreach (KeyValuePair<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> b in Buttons)
            {
                if (string.Equals((b.Value.Key ?? "").Trim(), which.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    Press(b.Key);
                    return true;
                }
            }
            return base.PressButton(which);
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title, message;
            bool cancelable = true;
            readonly Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> buttons = new Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

            public Builder(Context context)
            {
                this.context = context;
            }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                this.cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons[-1] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons[-2] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
                return this;
            }

            public AlertDialog Create()
            {
                AlertDialog d = new AlertDialog(context);
                d.TitleText = title;
                d.Message = message;
                foreach (KeyValuePair<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> b in buttons)
                {
                    d.Buttons[b.Key] = b.Value;
                }
                d.SetCancelable(cancelable);
                d.Build();
                return d;
            }

            public AlertDialog Show()
            {
                AlertDialog d = Create();
                d.Show();
                return d;
            }
        }
    }
}
