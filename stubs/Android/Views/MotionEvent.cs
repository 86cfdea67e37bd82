// Stand-in for Android.Views.MotionEvent, KeyEvent and their enums (Xamarin.Android): one pointer at x, y
// as the host's touch command gives it, or two for a pinch.
using System;

namespace Android.Views
{
    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float x, y;

        // A second finger, for a pinch.
        readonly float x2, y2;
        readonly int pointers = 1;

        internal MotionEvent(MotionEventActions action, float x, float y, float x2, float y2, long time) : this(action, x, y, time)
        {
            this.x2 = x2;
            this.y2 = y2;
            pointers = 2;
        }

        internal MotionEvent(MotionEventActions action, float x, float y, long time)
        {
            Action = action;
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// downTime and metaState are dropped, unlike Android, which keeps both on the event it
        /// returns.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
        {
            return new MotionEvent(action, x, y, eventTime);
        }

        public MotionEventActions Action { get; }

        public MotionEventActions ActionMasked
        {
            get { return (MotionEventActions)((int)Action & 255); }
        }

        public int PointerCount
        {
            get { return pointers; }
        }

        public float GetX()
        {
            return x;
        }

        public float GetY()
        {
            return y;
        }

        public float GetX(int pointerIndex)
        {
            // Any index other than 1 returns the first pointer, where Android throws for an index
            // outside the event's pointers.
            return pointerIndex == 1 ? x2 : x;
        }

        public float GetY(int pointerIndex)
        {
            return pointerIndex == 1 ? y2 : y;
        }
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        Pointer2Down = 261,
        Pointer2Up = 262
    }

    [Flags]
    public enum MetaKeyStates
    {
        ShiftOn = 1,
        ShiftLeftOn = 64,
        ShiftRightOn = 128
    }

    public enum Keycode
    {
    }

    public class KeyEvent : Java.Lang.Object
    {
    }
}
