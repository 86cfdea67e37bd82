// Stand-in for Android.Dialog.EntryElement, MultilineEntryElement, UIKeyboardType and UIReturnKeyType
// (MonoDroid.Dialog, with the members this app adds): a caption and a real EditText; text typed into it
// becomes Value and raises Changed (a Value set by the app does not).
using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Dialog
{
    public class EntryElement : Element
    {
        private readonly int _fontSize;
        private string _value;
        private string _hint;
        private TextView _caption;
        private EditText _entry;
        private bool _showing;

        public EntryElement(string caption, string value, int fontSize)
            : base(caption)
        {
            _value = value;
            _fontSize = fontSize;
        }

        public event EventHandler Changed;

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Refresh();
            }
        }

        public string Hint
        {
            get { return _hint; }
            set
            {
                _hint = value;
                Refresh();
            }
        }

        public UIKeyboardType KeyboardType { get; set; }

        // Focus has no effect in the host.
        public void SetFocus()
        {
        }

        internal override View CreateView(Context context)
        {
            LinearLayout row = new LinearLayout(context);
            _caption = new TextView(context);
            row.AddView(_caption);
            _entry = new EditText(context);
            _entry.TextChanged += (sender, e) =>
            {
                if (_showing)
                {
                    return;
                }
                _value = _entry.Text;
                if (Changed != null)
                {
                    Changed(this, EventArgs.Empty);
                }
            };
            row.AddView(_entry);
            return row;
        }

        internal override void Refresh()
        {
            if (_entry == null)
            {
                return;
            }
            _caption.Text = Caption;
            _showing = true;
            _entry.Text = _value;
            _showing = false;
            _entry.Hint = _hint;
            if (_fontSize > 0)
            {
                _caption.TextSize = _fontSize;
                _entry.TextSize = _fontSize;
            }
        }

        // The entry field (an EditText to the host); the dump shows its hint while it is empty.
        internal class EditText : Android.Widget.EditText
        {
            internal string Hint;

            internal EditText(Context context)
                : base(context)
            {
            }

            internal override string DumpText()
            {
                return string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(Hint) ? "(hint: " + Hint + ")" : Text;
            }
        }
    }

    public class MultilineEntryElement : EntryElement
    {
        public MultilineEntryElement(string caption, string value)
            : base(caption, value, 0)
        {
        }

        public int Lines { get; set; }

        public UIReturnKeyType ReturnKeyType { get; set; }
    }

    public enum UIKeyboardType
    {
        Default,
        NumbersAndPunctuation,
        DecimalPad
    }

    public enum UIReturnKeyType
    {
        Done
    }
}
