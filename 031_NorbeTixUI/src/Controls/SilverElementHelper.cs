/*
 * Attached properties that shape an element's clip or set its image. Each clip callback hooks the
 * element's SizeChanged event and, on every later resize, rebuilds the clip from the property's
 * value read at that moment. The three clips are a rounded rectangle, a shape with semicircular
 * ends, and a top-weighted ellipse for Glow. ImageSourceEx instead loads a packaged image resource
 * into an Image straight away.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Controls;

namespace NorbeTix.UI.Controls
{
    public static class SilverElementHelper
    {
        public static void SetClipCornerRadius(FrameworkElement element, double value)
        {
            element.SetValue(ClipCornerRadiusProperty, value);
        }
        public static double GetClipCornerRadius(FrameworkElement element)
        {
            return ((double)element.GetValue(ClipCornerRadiusProperty));
        }
        /// <summary>
        /// The callback casts its target to FrameworkElement, so this property is meant for
        /// FrameworkElement targets.
        /// </summary>
        public static readonly DependencyProperty ClipCornerRadiusProperty = DependencyProperty.RegisterAttached("ClipCornerRadius", typeof(double), typeof(SilverElementHelper),
            new PropertyMetadata((o, e) => { OnClipCornerRadiusChanged((FrameworkElement)o); }));
        /// <summary>
        /// No clip is set when the value changes. The clip appears at the next size change, sized
        /// to the new size, with both corner radii equal to the value.
        /// </summary>
        private static void OnClipCornerRadiusChanged(FrameworkElement element)
        {
            element.SizeChanged += delegate(object d, SizeChangedEventArgs e)
            {
                double newCorner = GetClipCornerRadius(element);
                element.Clip = new RectangleGeometry { Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height), RadiusX = newCorner, RadiusY = newCorner };
            };
        }
        #region InnnerClipCornerRadius
        public static void SetInnerCornerRadius(FrameworkElement element, double value)
        {
            element.SetValue(InnerCornerRadiusProperty, value);
        }
        public static double GetInnerCornerRadius(FrameworkElement element)
        {
            return ((double)element.GetValue(InnerCornerRadiusProperty));
        }
        public static readonly DependencyProperty InnerCornerRadiusProperty = DependencyProperty.RegisterAttached("InnerCornerRadius", typeof(double), typeof(SilverElementHelper),
            new PropertyMetadata((obj, e) => { OnInnerClipCornerRadiusChanged((FrameworkElement)obj); }));
        /// <summary>
        /// The clip runs from (corner, 0) along the top, arcs down the right end, runs back along
        /// the bottom and arcs up the left end. For 100 by 40 with corner 20, that is (20,0) to
        /// (80,0), an arc to (80,40), a line to (20,40) and an arc to (20,0). It reads ActualWidth
        /// and ActualHeight rather than the event's new size.
        /// </summary>
        private static void OnInnerClipCornerRadiusChanged(FrameworkElement element)
        {
            element.SizeChanged += delegate(object d, SizeChangedEventArgs e)
            {

                double corner = GetInnerCornerRadius(element);
                double width = element.ActualWidth;
                double height = element.ActualHeight;
                PathGeometry shape = new PathGeometry();
                PathFigure figure = new PathFigure();
                figure.StartPoint = new Point(corner, 0);
                LineSegment l1 = new LineSegment();
                l1.Point = new Point(width - corner, 0);
                figure.Segments.Add(l1);
                ArcSegment arc = new ArcSegment();
                arc.IsLargeArc = true;
                arc.Point = new Point(width - corner, height);
                arc.RotationAngle = 180;
                arc.Size = new Size(corner, corner);
                arc.SweepDirection = SweepDirection.Counterclockwise;
                figure.Segments.Add(arc);
                LineSegment l2 = new LineSegment();
                l2.Point = new Point(corner, height);
                figure.Segments.Add(l2);
                ArcSegment arc2 = new ArcSegment();
                arc2.IsLargeArc = true;
                arc2.Point = new Point(corner, 0);
                arc2.RotationAngle = 180;
                arc2.Size = new Size(corner, corner);
                arc2.SweepDirection = SweepDirection.Counterclockwise;
                figure.Segments.Add(arc2);
                figure.IsClosed = true;
                shape.Figures.Add(figure);
                element.Clip = shape;
            };
        }
        #endregion
        public static void SetGlow(FrameworkElement element, bool value)
        {
            element.SetValue(GlowProperty, value);
        }
        public static bool GetGlow(FrameworkElement element)
        {
            return ((bool)element.GetValue(GlowProperty));
        }
        public static readonly DependencyProperty GlowProperty = DependencyProperty.RegisterAttached("Glow", typeof(bool), typeof(SilverElementHelper),
            new PropertyMetadata((o, e) => { OnGlowChanged((FrameworkElement)o); }));
        /// <summary>
        /// Scales the ellipse to the new size. For 200 by 100 the centre is (100, 15) and the radii
        /// are 144 and 40, so the ellipse overhangs both sides and keeps mainly the top part of the
        /// element. A false value clears the clip at the next resize.
        /// </summary>
        private static void OnGlowChanged(FrameworkElement element)
        {
            element.SizeChanged += delegate(object d, SizeChangedEventArgs e)
            {
                bool glow = GetGlow(element);
                if (glow)
                {
                    element.Clip = new EllipseGeometry()
                    {
                        Center = new Point(e.NewSize.Width * 50 / 100, e.NewSize.Height * 15 / 100),
                        RadiusX = e.NewSize.Width * 72 / 100,
                        RadiusY = e.NewSize.Height * 40 / 100
                    };
                }
                else
                {
                    element.Clip = null;
                }
            };
        }

        public static void SetImageSourceEx(FrameworkElement element, string value)
        {
            element.SetValue(ImageSourceExProperty, value);
        }
        public static string GetImageSourceEx(FrameworkElement element)
        {
            return ((string)element.GetValue(ImageSourceExProperty));
        }
        public static readonly DependencyProperty ImageSourceExProperty = DependencyProperty.RegisterAttached("ImageSourceEx", typeof(string), typeof(SilverElementHelper),
            new PropertyMetadata((o, e) => { OnImageSourceExChanged((FrameworkElement)o); }));
        /// <summary>
        /// Applies only to Image elements and takes effect at once: the value becomes a relative or
        /// absolute Uri, which is read through Application.GetResourceStream.
        /// </summary>
        private static void OnImageSourceExChanged(FrameworkElement element)
        {
            if (element is Image)
            {
                BitmapImage image = null;
                // Any exception while building the Uri, opening the stream or setting the source,
                // such as a null value rejected by Uri, leaves image null. In that case, as with a
                // missing resource, Source keeps its previous value.
                try
                {
                    Uri uri = new Uri(GetImageSourceEx(element), UriKind.RelativeOrAbsolute);
                    var stream = Application.GetResourceStream(uri);
                    if (stream != null)
                    {
                        image = new BitmapImage();
                        image.SetSource(stream.Stream);
                    }
                }
                catch
                {
                    image = null;
                }

                if (image != null)
                {
                    Image img = element as Image;
                    img.Source = image;
                }
            }
        }
    }
}
