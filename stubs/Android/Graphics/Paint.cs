// Stand-in for Android.Graphics.Paint (Xamarin.Android): hands on to SKPaint and SKFont.
using SkiaSharp;

namespace Android.Graphics
{
    public class Paint : Java.Lang.Object
    {
        internal readonly SKPaint Native = new SKPaint { Color = SKColors.Black };
        internal readonly SKFont Font = new SKFont(DefaultTypeface, 12);

        // The served SkiaSharp build finds no system fonts by itself, so the default face is
        // read from the host's font folder (DejaVu Sans if present).
        private static readonly SKTypeface DefaultTypeface = LoadDefaultTypeface();

        private static SKTypeface LoadDefaultTypeface()
        {
            string folder = "/usr/share/fonts";
            if (!System.IO.Directory.Exists(folder))
            {
                return SKTypeface.Default;
            }
            string[] files = System.IO.Directory.GetFiles(folder, "*.ttf", System.IO.SearchOption.AllDirectories);
            string file = System.Array.Find(files, f => System.IO.Path.GetFileName(f) == "DejaVuSans.ttf");
            if (file == null && files.Length > 0)
            {
                // Without DejaVu Sans, the first .ttf that GetFiles lists serves, so text metrics
                // depend on the host's fonts, while Android draws with its own system default
                // face.
                file = files[0];
            }
            return file == null ? SKTypeface.Default : SKTypeface.FromFile(file);
        }

        public bool AntiAlias
        {
            get { return Native.IsAntialias; }
            set { Native.IsAntialias = value; }
        }

        public Color Color
        {
            get { return new Color((int)(uint)Native.Color); }
            set { Native.Color = value.ToSK(); }
        }

        public int Alpha
        {
            get { return Native.Color.Alpha; }
            set { Native.Color = Native.Color.WithAlpha((byte)value); }
        }

        public float StrokeWidth
        {
            get { return Native.StrokeWidth; }
            set { Native.StrokeWidth = value; }
        }

        public Join StrokeJoin
        {
            get { return (Join)Native.StrokeJoin; }
            set { Native.StrokeJoin = value == Join.Round ? SKStrokeJoin.Round : SKStrokeJoin.Miter; }
        }

        public Cap StrokeCap
        {
            get { return (Cap)Native.StrokeCap; }
            set { Native.StrokeCap = value == Cap.Round ? SKStrokeCap.Round : value == Cap.Square ? SKStrokeCap.Square : SKStrokeCap.Butt; }
        }

        public float TextSize
        {
            get { return Font.Size; }
            set { Font.Size = value; }
        }

        /// <summary>
        /// Only stored: drawing never reads it, while Android's FilterBitmap turns on bilinear
        /// sampling of scaled bitmaps.
        /// </summary>
        public bool FilterBitmap { get; set; }

        public void SetStyle(Style style)
        {
            Native.Style = style == Style.Fill ? SKPaintStyle.Fill : style == Style.Stroke ? SKPaintStyle.Stroke : SKPaintStyle.StrokeAndFill;
        }

        public PathEffect SetPathEffect(PathEffect effect)
        {
            Native.PathEffect = effect?.Native;
            return effect;
        }

        public Shader SetShader(Shader shader)
        {
            Native.Shader = shader?.Native;
            return shader;
        }

        protected override void Dispose(bool disposing)
        {
            Native.Dispose();
            Font.Dispose();
        }

        public enum Style
        {
            Fill,
            Stroke,
            FillAndStroke
        }

        public enum Join
        {
            Miter,
            Round
        }

        public enum Cap
        {
            Butt,
            Round,
            Square
        }
    }
}
