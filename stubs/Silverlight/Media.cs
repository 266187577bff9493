// Stand-in for the Silverlight runtime: the media, shape and imaging types that the page draws its
// outlines with. Bitmaps are decoded and drawn through SkiaSharp; their Pixels are Silverlight's
// premultiplied ARGB integers, the same memory layout as SkiaSharp's premultiplied Bgra8888.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media;
using SkiaSharp;

namespace System.Windows.Media
{
    /// <summary>
    /// Silverlight's Stretch also has UniformToFill; this stub defines only None, Fill and Uniform.
    /// </summary>
    public enum Stretch { None, Fill, Uniform }

    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Green
        {
            get { return Color.FromArgb(255, 0, 128, 0); }
        }
    }

    public abstract class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public abstract class Geometry
    {
    }

    public class PathGeometry : Geometry
    {
        public List<PathFigure> Figures { get; } = new List<PathFigure>();
    }

    public class PathFigure
    {
        public bool IsClosed { get; set; }

        public bool IsFilled { get; set; }

        public Point StartPoint { get; set; }

        public List<PathSegment> Segments { get; } = new List<PathSegment>();
    }

    public abstract class PathSegment
    {
    }

    public class LineSegment : PathSegment
    {
        public Point Point { get; set; }
    }

    public abstract class Transform
    {
    }

    // The identity transform: Render draws in the bitmap's pixel coordinates.
    public class MatrixTransform : Transform
    {
    }

    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
    }

    public class Path : FrameworkElement
    {
        public Geometry Data { get; set; }

        public Brush Fill { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        internal int[] pixels = new int[0];

        public int PixelWidth { get; internal set; }

        public int PixelHeight { get; internal set; }

        // Hands the action a SkiaSharp bitmap that shares the pixels' memory, premultiplied ARGB.
        internal void UseSKBitmap(Action<SKBitmap> action)
        {
            GCHandle pinned = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try
            {
                using (SKBitmap bitmap = new SKBitmap())
                {
                    bitmap.InstallPixels(new SKImageInfo(PixelWidth, PixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul), pinned.AddrOfPinnedObject());
                    action(bitmap);
                }
            }
            finally
            {
                pinned.Free();
            }
        }

        // Writes the bitmap to a PNG file; the host's 'save' command.
        internal void SavePng(string fileName)
        {
            UseSKBitmap(bitmap =>
            {
                using (SKData data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                    File.WriteAllBytes(fileName, data.ToArray());
            });
        }
    }

    public class BitmapImage : BitmapSource
    {
        // Decodes BMP, JPEG, PNG or GIF data from the stream's current position.
        public void SetSource(Stream streamSource)
        {
            // SkiaSharp would close a stream that it decodes, so it is given a copy of the data
            MemoryStream data = new MemoryStream();
            streamSource.CopyTo(data);
            using (SKBitmap decoded = SKBitmap.Decode(data.ToArray()))
            {
                if (decoded == null)
                    throw new Exception("The image data could not be decoded.");
                using (SKBitmap bitmap = decoded.Copy(SKColorType.Bgra8888))
                {
                    pixels = MemoryMarshal.Cast<byte, int>(bitmap.GetPixelSpan()).ToArray();
                    PixelWidth = bitmap.Width;
                    PixelHeight = bitmap.Height;
                }
            }
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        readonly List<Shapes.Path> _rendered = new List<Shapes.Path>();

        public WriteableBitmap(BitmapSource source)
        {
            pixels = (int[])source.pixels.Clone();
            PixelWidth = source.PixelWidth;
            PixelHeight = source.PixelHeight;
        }

        public int[] Pixels
        {
            get { return pixels; }
        }

        // Keeps the element; Invalidate draws it into the pixels.
        public void Render(UIElement element, Transform transform)
        {
            // Only a Path is accepted here, since any other element throws an invalid cast. The
            // transform argument is ignored. Silverlight's Render takes any UIElement and applies
            // the transform.
            _rendered.Add((Shapes.Path)element);
        }

        public void Invalidate()
        {
            UseSKBitmap(bitmap =>
            {
                using (SKCanvas canvas = new SKCanvas(bitmap))
                {
                    foreach (Shapes.Path path in _rendered)
                    {
                        using (SKPathBuilder builder = new SKPathBuilder())
                        {
                            foreach (PathFigure figure in ((PathGeometry)path.Data).Figures)
                            {
                                builder.MoveTo((float)figure.StartPoint.X, (float)figure.StartPoint.Y);
                                foreach (LineSegment segment in figure.Segments)
                                    builder.LineTo((float)segment.Point.X, (float)segment.Point.Y);
                                if (figure.IsClosed)
                                    builder.Close();
                            }
                            using (SKPath skPath = builder.Detach())
                            {
                                DrawPath(canvas, skPath, path.Fill, SKPaintStyle.Fill, 0);
                                DrawPath(canvas, skPath, path.Stroke, SKPaintStyle.Stroke, path.StrokeThickness);
                            }
                        }
                    }
                }
            });
            _rendered.Clear();
        }

        static void DrawPath(SKCanvas canvas, SKPath path, Brush brush, SKPaintStyle style, double thickness)
        {
            if (brush == null)
                return;
            // Only a SolidColorBrush works in this stub, since another brush type throws an
            // invalid cast. Silverlight paints a path with any Brush.
            Color color = ((SolidColorBrush)brush).Color;
            using (SKPaint paint = new SKPaint { Style = style, StrokeWidth = (float)thickness, IsAntialias = true, Color = new SKColor(color.R, color.G, color.B, color.A) })
                canvas.DrawPath(path, paint);
        }
    }
}

namespace System.Windows.Browser
{
    // The page imports this namespace and calls nothing of it.
    public static class HtmlPage
    {
    }
}
