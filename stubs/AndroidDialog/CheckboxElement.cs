// Stand-in for Android.Dialog.CheckboxElement (MonoDroid.Dialog): a check mark and a caption; a tap toggles
// Value and raises Changed (a Value set by the app does not).
using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Dialog
{
    public class CheckboxElement : Element
    {
        private bool _value;
        private TextView _mark;
        private TextView _caption;

        public CheckboxElement(string caption, bool value)
            : base(caption)
        {
            _value = value;
        }

        // The app passes "" and 2 for the group and the last value; neither is used here.
        public CheckboxElement(string caption, bool value, string group, int style)
            : this(caption, value)
        {
        }

        public event EventHandler Changed;

        public bool Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Refresh();
            }
        }

        internal override View CreateView(Context context)
        {
            LinearLayout row = new LinearLayout(context);
            _mark = new TextView(context);
            row.AddView(_mark);
            _caption = new TextView(context);
            row.AddView(_caption);
            return row;
        }

        internal override void Refresh()
        {
            if (_mark == null)
            {
                return;
            }
            _mark.Text = _value ? "[x]" : "[ ]";
            _caption.Text = Caption;
        }

        internal override void OnClick()
        {
            Value = !_value;
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }
}
