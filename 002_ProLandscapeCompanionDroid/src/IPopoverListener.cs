/*
 * The same four show and dismiss callbacks, typed for Popover instead of PlanPopover.
 */
namespace ProLandscapeCompanion.Droid
{
    public interface IPopoverListener
    {
        void PopoverWillShow(Popover view);
        void PopoverDidShow(Popover view);
        void PopoverWillDismiss(Popover view);
        void PopoverDidDismiss(Popover view);
    }
}
