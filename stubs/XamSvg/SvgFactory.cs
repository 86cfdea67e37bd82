// Stand-in for XamSvg.SvgFactory (XamSvg): renders an SVG resource of the app with Svg.Skia into a bitmap.
// The resource file is the one the app's Resource class names for the id (Resources/raw or Resources/drawable).
using System;
using System.IO;
using System.Text.RegularExpressions;
using Android;
using Android.Content.Res;
using SkiaSharp;
using Svg.Skia;

namespace XamSvg
{
    public static class SvgFactory
    {
        // Returns null when the id names no SVG file or it cannot be drawn. filled tells whether
        // the SVG fills a shape with a colour (a fill other than "none").
        public static Android.Graphics.Bitmap GetBitmap(Resources resources, int resourceId, int width, int height, ref bool filled, object colorMapper = null)
        {
            try
            {
                string file = Host.ResourceFile(resourceId);
                if (file == null || !file.EndsWith(".svg", StringComparison.OrdinalIgnoreCase) || width <= 0 || height <= 0)
                    return null;

                using (SKSvg svg = new SKSvg())
                {
                    SKPicture picture = svg.Load(file);
                    if (picture == null)
                        return null;

                    SKRect bounds = picture.CullRect;
                    SKBitmap bitmap = new SKBitmap(width, height);
                    using (SKCanvas canvas = new SKCanvas(bitmap))
                    {
                        canvas.Clear(SKColors.Transparent);
                        if (bounds.Width > 0 && bounds.Height > 0)
                        {
                            canvas.Scale(width / bounds.Width, height / bounds.Height);
                            canvas.Translate(-bounds.Left, -bounds.Top);
                        }
                        canvas.DrawPicture(picture);
                    }

                    filled = Regex.IsMatch(File.ReadAllText(file), "fill\\s*[=:]\\s*[\"']?\\s*(?!none)[#a-zA-Z]");
                    return new Android.Graphics.Bitmap(bitmap);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
