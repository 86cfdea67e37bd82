// Stand-in for Android.Dialog.StringElement (MonoDroid.Dialog, with the members this app adds): a text row
// (caption, value) or an image row whose image is loaded from imgURI; a tap raises Click.
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Android.Dialog
{
    public class StringElement : Element
    {
        private readonly int _resId;
        private readonly bool _isImage;
        private string _value;
        private Color? _fontColor;

        public StringElement(string caption, int resId)
            : base(caption)
        {
            _resId = resId;
        }

        public StringElement(int drawableId)
            : base(null)
        {
            _resId = drawableId;
            _isImage = true;
        }

        public event EventHandler Click;

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Refresh();
            }
        }

        public int FontSize { get; set; }

        public Color FontColor
        {
            get { return _fontColor ?? Color.Black; }
            set { _fontColor = value; }
        }

        public bool bCenter { get; set; }

        public string imgURI { get; set; }

        internal override View CreateView(Context context)
        {
            TextView text = new TextView(context);
            if (_isImage)
            {
                text.SetBackgroundResource(_resId);
                if (!string.IsNullOrEmpty(imgURI))
                {
                    Algorithms.UrlImageViewHelper.UrlImageViewHelper.SetUrlDrawableAsync(text, imgURI);
                }
            }
            return text;
        }

        internal override void Refresh()
        {
            TextView text = RowView as TextView;
            if (text == null)
            {
                return;
            }
            if (!_isImage)
            {
                text.Text = string.IsNullOrEmpty(_value) ? Caption : Caption + "\n" + _value;
            }
            if (FontSize > 0)
            {
                text.TextSize = FontSize;
            }
            text.SetTextColor(FontColor);
            if (bCenter)
            {
                text.Gravity = GravityFlags.Center;
            }
        }

        internal override void OnClick()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }
}
