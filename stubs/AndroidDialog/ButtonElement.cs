// Stand-in for Android.Dialog.ButtonElement (MonoDroid.Dialog): a button row; a tap runs the given handler.
using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Dialog
{
    public class ButtonElement : Element
    {
        private readonly EventHandler _tapped;

        public ButtonElement(string caption, EventHandler tapped)
            : base(caption)
        {
            _tapped = tapped;
        }

        internal override View CreateView(Context context)
        {
            // The button takes its own taps, as on a device; a tap on the list row comes through the adapter.
            Button button = new Button(context);
            button.Click += (sender, e) => OnClick();
            return button;
        }

        internal override void Refresh()
        {
            Button button = RowView as Button;
            if (button != null)
            {
                button.Text = Caption;
            }
        }

        internal override void OnClick()
        {
            if (_tapped != null)
            {
                _tapped(this, EventArgs.Empty);
            }
        }
    }
}
