// Stand-in for MonoCross.Droid.MXDroidContainer (MonoCross): the Android side's handler that shows a view type.
using System;

namespace MonoCross.Droid
{
    public static class MXDroidContainer
    {
        public static Action<Type> NavigationHandler { get; set; }
    }
}
