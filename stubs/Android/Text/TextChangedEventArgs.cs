// Stand-in for Android.Text.TextChangedEventArgs (Xamarin.Android): what TextView.TextChanged hands on.
using System;

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
    }
}
