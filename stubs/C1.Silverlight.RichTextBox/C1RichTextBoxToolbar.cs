// Stand-in for ComponentOne's C1RichTextBoxToolbar: the rich text box's toolbar control, with the fonts and sizes it offers
namespace C1.Silverlight.RichTextBox
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// A templated control (its template, from the theme, lays out the buttons) for the rich text box that
    /// RichTextBox names.
    /// </summary>
    public class C1RichTextBoxToolbar : Control
    {
        public C1RichTextBoxToolbar()
        {
            this.FontFamilies = Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToList();
            this.FontSizes = new List<double> { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };
        }

        public static readonly DependencyProperty RichTextBoxProperty =
            DependencyProperty.Register("RichTextBox", typeof(C1RichTextBox), typeof(C1RichTextBoxToolbar));

        public C1RichTextBox RichTextBox
        {
            get { return (C1RichTextBox)this.GetValue(RichTextBoxProperty); }
            set { this.SetValue(RichTextBoxProperty, value); }
        }

        /// <summary>
        /// The fonts the toolbar offers: the system's.
        /// </summary>
        public IList<FontFamily> FontFamilies { get; private set; }

        public IList<double> FontSizes { get; private set; }
    }
}
