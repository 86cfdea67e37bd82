using Android.App;
using Android.Content;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// Base for popovers shown on the design view; the design-view twin of PlanPopover.
    /// </summary>
    public abstract class Popover : Dialog
    {
        public IPopoverListener listener { get; set; }

        private InteractiveDesignActivity _ida = null;
        private Context _context = null;

        public Popover(Context context, InteractiveDesignActivity ida)
            : base(context, Resource.Style.ThemePopup)
        {
            _ida = ida;
            _context = context;
        }
    }
}
