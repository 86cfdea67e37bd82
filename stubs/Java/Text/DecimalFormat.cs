// Stand-in for Java.Text.DecimalFormat (Xamarin.Android): formats with the pattern, rounding half-even.
using System;
using System.Globalization;

namespace Java.Text
{
    public class DecimalFormat : Java.Lang.Object
    {
        private readonly string pattern;

        public DecimalFormat(string pattern)
        {
            this.pattern = pattern;
        }

        public string Format(double number)
        {
            int point = pattern.IndexOf('.');
            int decimals = point < 0 ? 0 : pattern.Length - point - 1;
            string text = Math.Round(number, decimals, MidpointRounding.ToEven).ToString(pattern, CultureInfo.CurrentCulture);
            return text.Length == 0 ? "0" : text;
        }
    }
}
