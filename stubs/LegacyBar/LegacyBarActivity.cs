// Stand-in for LegacyBar.Library.BarBase.LegacyBarActivity (LegacyBar for Xamarin.Android): an Activity that
// holds its bar and the id of the menu the bar's overflow comes from.
using Android.App;

namespace LegacyBar.Library.BarBase
{
    public class LegacyBarActivity : Activity
    {
        public global::LegacyBar.Library.Bar.LegacyBar LegacyBar { get; set; }

        public int MenuId { get; set; }
    }
}
