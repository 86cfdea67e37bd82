using Android.App;
using Android.Content;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// Base for popovers shown on the design view; the design-view twin of PlanPopover.
    /// </summary>
    public abstract class Popover : Dialog
    {
        public Popover(Context context)
            : base(context, Resource.Style.ThemePopup)
        {
        }
    }
}
