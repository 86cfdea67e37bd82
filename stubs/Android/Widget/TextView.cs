// Stand-in for Android.Widget.TextView, EditText, Button and SearchView (Xamarin.Android): hold their text;
// the host types into them and the dump shows it.
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public string Text
        {
            get { return text; }
            set
            {
                string before = text;
                text = value ?? "";
                // Only a real change raises TextChanged; Android raises its text-change callbacks
                // on every set, even with equal text.
                if (before != text && TextChanged != null)
                {
                    TextChanged(this, new Android.Text.TextChangedEventArgs());
                }
            }
        }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public float TextSize { get; set; } = 14f;

        public GravityFlags Gravity { get; set; }

        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        public void SetTextColor(Color color)
        {
        }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
        }

        /// <summary>
        /// Android's SetWidth sets the view's minimum and maximum width, not its LayoutParameters
        /// as this stub does.
        /// </summary>
        public void SetWidth(int pixels)
        {
            LayoutParameters = LayoutParameters ?? new ViewGroup.LayoutParams(pixels, ViewGroup.LayoutParams.WrapContent);
            LayoutParameters.Width = pixels;
        }

        public void SetHeight(int pixels)
        {
            LayoutParameters = LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, pixels);
            LayoutParameters.Height = pixels;
        }

        internal override int WrapWidth()
        {
            int longest = 0;
            foreach (string line in text.Split('\n'))
            {
                longest = Math.Max(longest, line.Length);
            }
            return (int)(longest * TextSize * 0.55f);
        }

        internal override int WrapHeight()
        {
            return (int)(text.Split('\n').Length * TextSize * 1.3f);
        }

        internal override string DumpText()
        {
            return text;
        }

        public sealed class BufferType
        {
            public static readonly BufferType Normal = new BufferType();

            BufferType()
            {
            }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context)
        {
        }
    }

    public class SearchView : LinearLayout
    {
        string query = "";
        string hint;

        public SearchView(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public void SetQueryHint(string hint)
        {
            this.hint = hint;
        }

        /// <summary>
        /// Submit is ignored; Android's SetQuery with submit true also submits the query to its
        /// listener.
        /// </summary>
        internal void SetQuery(string text, bool submit)
        {
            query = text ?? "";
        }

        internal override string DumpText()
        {
            return query.Length > 0 ? query : hint;
        }
    }
}
