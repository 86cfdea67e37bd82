// Stand-in for Android.Dialog.ImageStringElement and ImageStringAccessoryElement (this app's additions to
// MonoDroid.Dialog): a row with an image, a top and a bottom line and a text on the right, carrying the app's
// values for the row; a tap raises Tapped and Click.
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Android.Dialog
{
    public class ImageStringElement : Element
    {
        private readonly Bitmap _image;
        private TextView _top;
        private TextView _bottom;
        private TextView _right;
        private string _textTop;
        private string _textBottom;
        private string _textRight;
        private int _fontSizeLarge;
        private int _fontSizeSmall;

        public ImageStringElement(Bitmap image)
            : base(null)
        {
            _image = image;
        }

        public ImageStringElement(Bitmap image, EventHandler tapped)
            : this(image)
        {
            Tapped += tapped;
        }

        public event EventHandler Tapped;

        public event EventHandler Click;

        public string TextTop
        {
            get { return _textTop; }
            set
            {
                _textTop = value;
                Refresh();
            }
        }

        public string TextBottom
        {
            get { return _textBottom; }
            set
            {
                _textBottom = value;
                Refresh();
            }
        }

        public string TextRight
        {
            get { return _textRight; }
            set
            {
                _textRight = value;
                Refresh();
            }
        }

        public int FontSizeLarge
        {
            get { return _fontSizeLarge; }
            set
            {
                _fontSizeLarge = value;
                Refresh();
            }
        }

        public int FontSizeSmall
        {
            get { return _fontSizeSmall; }
            set
            {
                _fontSizeSmall = value;
                Refresh();
            }
        }

        public object Tag { get; set; }

        public int nIndex { get; set; }

        public double nCount { get; set; }

        public string sPrice { get; set; }

        public string sSize { get; set; }

        public string sName { get; set; }

        internal override View CreateView(Context context)
        {
            LinearLayout row = new LinearLayout(context);
            ImageView image = new ImageView(context);
            image.SetImageBitmap(_image);
            row.AddView(image);
            _top = new TextView(context);
            row.AddView(_top);
            _bottom = new TextView(context);
            row.AddView(_bottom);
            _right = new TextView(context);
            row.AddView(_right);
            AddAccessory(context, row);
            return row;
        }

        internal virtual void AddAccessory(Context context, LinearLayout row)
        {
        }

        internal override void Refresh()
        {
            if (_top == null)
            {
                return;
            }
            _top.Text = _textTop;
            _bottom.Text = _textBottom;
            _right.Text = _textRight;
            if (_fontSizeLarge > 0)
            {
                _top.TextSize = _fontSizeLarge;
                _right.TextSize = _fontSizeLarge;
            }
            if (_fontSizeSmall > 0)
            {
                _bottom.TextSize = _fontSizeSmall;
            }
        }

        internal override void OnClick()
        {
            if (Tapped != null)
            {
                Tapped(this, EventArgs.Empty);
            }
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }

    public class ImageStringAccessoryElement : ImageStringElement
    {
        private readonly Bitmap _accessory;

        // The app passes false, null, null; the flag and the accessory's handler are not used here.
        public ImageStringAccessoryElement(Bitmap image, Bitmap accessory, bool selected, EventHandler tapped, EventHandler accessoryTapped)
            : base(image, tapped)
        {
            _accessory = accessory;
        }

        public string sCategory { get; set; }

        public int nCategoryID { get; set; }

        internal override void AddAccessory(Context context, LinearLayout row)
        {
            ImageView accessory = new ImageView(context);
            accessory.SetImageBitmap(_accessory);
            row.AddView(accessory);
        }
    }
}
