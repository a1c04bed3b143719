/*
 * Holds a text cell's content and formatting as dependency properties so they can be set in code,
 * styled or bound. No change callbacks are registered, so the class does nothing with the values
 * itself and leaves them to whatever binds to them.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Matrix
{
    public class TableCellTextElement : Control
    {
        /// <summary>
        /// Like the other properties, this is only a typed wrapper over GetValue and SetValue, so
        /// bindings and styles act on the same stored value.
        /// </summary>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        public TextAlignment TextAlignment
        {
            get
            {
                return (TextAlignment)GetValue(TextAlignmentProperty);
            }
            set
            {
                SetValue(TextAlignmentProperty, value);
            }
        }

        public TextDecorationCollection TextDecorations
        {
            get
            {
                return (TextDecorationCollection)GetValue(TextDecorationsProperty);
            }
            set
            {
                SetValue(TextDecorationsProperty, value);
            }
        }

        public int TextMaxChars
        {
            get
            {
                return (int)GetValue(TextMaxCharsProperty);

            }
            set
            {
                SetValue(TextMaxCharsProperty, value);
            }
        }

        public TextWrapping TextWrapping
        {
            get
            {
                return (TextWrapping)GetValue(TextWrappingProperty);

            }
            set
            {
                SetValue(TextWrappingProperty, value);
            }
        }

        /// <summary>
        /// Null metadata gives the type's default, so Text starts as null and no change callback
        /// runs.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TableCellTextElement), null);

        /// <summary>
        /// Alignment defaults to Left here and wrapping to NoWrap below; an unset property reads as
        /// these registered defaults.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TableCellTextElement), new PropertyMetadata(TextAlignment.Left));


        /// <summary>
        /// Decorations default to null rather than an empty collection, so readers must allow for
        /// null.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty =
            DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(TableCellTextElement), new PropertyMetadata(null));

        /// <summary>
        /// Registered with default 0; nothing in this class limits the text by this value.
        /// </summary>
        public static readonly DependencyProperty TextMaxCharsProperty =
            DependencyProperty.Register("TextMaxChars", typeof(int), typeof(TableCellTextElement), new PropertyMetadata(0));

        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TableCellTextElement), new PropertyMetadata(TextWrapping.NoWrap));

    }
}
