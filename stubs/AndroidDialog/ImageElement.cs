// Stand-in for Android.Dialog.ImageElement (this app's addition to MonoDroid.Dialog): an ImageView of a given
// size as a toggle button in a tool column; the app keeps IsSelected, SelectButton/UnSelectButton show it.
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Android.Dialog
{
    public class ImageElement : Element
    {
        private readonly ImageView _image;

        public ImageElement(ImageView image, int width, int height, object tag)
            : base(null)
        {
            _image = image;
            _image.LayoutParameters = new ViewGroup.LayoutParams(width, height);
        }

        public event EventHandler Click;

        public bool IsSelected { get; set; }

        public void SelectButton()
        {
            _image.SetBackgroundColor(Color.Argb(255, 0, 153, 204));
        }

        public void UnSelectButton()
        {
            _image.SetBackgroundColor(Color.Transparent);
        }

        internal override View CreateView(Context context)
        {
            return _image;
        }

        internal override void Refresh()
        {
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
