/*
 * Abstract base for the app's HTTP dialogs, built on the platform's base Theme style; it keeps the
 * hosting activity and context, and Dismiss defers to Dialog.
 */
using Android.App;
using Android.Content;
using Android.Widget;

namespace ProLandscapeCompanion.Droid
{
    public abstract class HttpDialog : Dialog
	{
        private InteractiveDesignActivity _ida;
        private Context _context;

        public HttpDialog(Context context, InteractiveDesignActivity ida) : base(context, Android.Resource.Style.Theme)
        {
            _ida = ida;
            _context = context;
        }

        public override void Dismiss()
        {
            base.Dismiss();
        }
       
    }
}
