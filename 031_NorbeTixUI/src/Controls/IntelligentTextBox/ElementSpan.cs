/*
 * A C1 rich-text span tagged with an id and a text/field flag, with factories for the two kinds of
 * non-editable spans. Both factories lock editing and show an arrow cursor. The field variant also
 * gets a background, a thin border, rounded corners and vertical centring, so it reads as a box
 * inside the text.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using C1.Silverlight.RichTextBox.Documents;

namespace NorbeTix.UI.Controls.IntelligentTextBox
{
    public class ElementSpan : C1Span
    {
        public ElementSpan()
        {
        }

        public ElementSpan(string id, bool isText)
            : this()
        {
            Id = id;
            IsText = isText;
        }

        public bool IsText { get; private set; }

        /// <summary>
        /// Each call appends a separate run. With alternate set, the run gets a fixed foreground
        /// brush; otherwise it keeps the span's inherited colour.
        /// </summary>
        public void AddText(string text, bool alternate = false)
        {
            if (alternate)
                Inlines.Add(new C1Run { Text = text, Foreground = new SolidColorBrush(Color.FromArgb(255, 73, 108, 130)) });
            else
                Inlines.Add(new C1Run { Text = text });
        }
        public static ElementSpan BuildTextElement(string id)
        {
            var field = new ElementSpan(id, true);
            field.Style.Add(C1TextElement.IsEditableProperty, false);
            field.Style.Add(C1TextElement.CursorProperty, Cursors.Arrow);
            return field;
        }
        /// <summary>
        /// Unlike BuildTextElement, the result has IsText set to false and extra boxed styling: a
        /// 1-pixel border, a 2-pixel corner radius and a solid background.
        /// </summary>
        public static ElementSpan BuildFieldElement(string id)
        {
            var field = new ElementSpan(id, false);
            field.Style.Add(C1TextElement.IsEditableProperty, false);
            field.Style.Add(C1TextElement.CursorProperty, Cursors.Arrow);
            field.Style.Add(C1TextElement.BackgroundProperty, new SolidColorBrush(Color.FromArgb(255, 251, 247, 203)));
            field.Style.Add(C1TextElement.CornerRadiusProperty, new CornerRadius(2.0));
            field.Style.Add(C1TextElement.BorderBrushProperty, new SolidColorBrush(Color.FromArgb(255, 214, 214, 214)));
            field.Style.Add(C1TextElement.BorderThicknessProperty, new Thickness(1.0));
            field.Style.Add(C1TextElement.VerticalAlignmentProperty, C1VerticalAlignment.Center);
            return field;
        }
    }
}
