/*
 * Callbacks a listener gets before and after a PlanPopover shows and dismisses, each passed that
 * popover.
 */
namespace ProLandscapeCompanion.Droid
{
    public interface IPlanPopoverListener
    {
        void PopoverWillShow(PlanPopover view);
        void PopoverDidShow(PlanPopover view);
        void PopoverWillDismiss(PlanPopover view);
        void PopoverDidDismiss(PlanPopover view);
    }
}
