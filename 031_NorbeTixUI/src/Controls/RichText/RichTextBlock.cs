/*
 * Read-only RichTextBox whose content, foreground and wrapping are driven by dependency
 * properties. Setting Xml reloads the document through RichAreaUtils. DesignerForegroundColor is
 * turned into a brush that overrides the foreground until a null color restores the original.
 * TextWrapping switches the document's page width, while TextTrimming is only stored.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Controls.RichText.Internal;

namespace NorbeTix.UI.Controls.RichText
{
    public class RichTextBlock : RichTextBox
    {
        public static readonly DependencyProperty XmlProperty = DependencyProperty.Register("Xml", typeof(string), typeof(RichTextBlock), new PropertyMetadata(new PropertyChangedCallback(OnXmlChanged)));
        public static readonly DependencyProperty DesignerForegroundColorProperty = DependencyProperty.Register("DesignerForegroundColor", typeof(DesignerColor), typeof(RichTextBlock), new PropertyMetadata(new PropertyChangedCallback(OnDesignerForegroundColorChanged)));

        #region Xml Dependency Property

        public string Xml
        {
            get { return (string)GetValue(XmlProperty); }
            set { SetValue(XmlProperty, value); }
        }

        private static void OnXmlChanged(DependencyObject dependecyObject, DependencyPropertyChangedEventArgs e)
        {
            RichTextBlock richTextBlock = dependecyObject as RichTextBlock;
            if (richTextBlock != null)
            {
                // Loads with isRuntime true; a value that is not a string arrives as null.
                RichAreaUtils.LoadBlockCollectionFromXml(richTextBlock, e.NewValue as String);
            }
        }

        #endregion
        #region DesignerForegroundColor Dependency Property

        public DesignerColor DesignerForegroundColor
        {
            get { return (DesignerColor)GetValue(DesignerForegroundColorProperty); }
            set { SetValue(DesignerForegroundColorProperty, value); }
        }

        private static void OnDesignerForegroundColorChanged(DependencyObject dependecyObject, DependencyPropertyChangedEventArgs e)
        {
            RichTextBlock richTextBlock = dependecyObject as RichTextBlock;
            if (richTextBlock != null)
            {
                // A null value, or one that is not a DesignerColor, reaches ConvertToBrush as
                // null.
                Brush brush = DesignerColorUtilities.ConvertToBrush(e.NewValue as DesignerColor);
                richTextBlock.UpdateForegroundBrush(brush);
            }
        }

        #endregion

        #region TextWrapping and TextTrimming Dependency Properties

        /// <summary>
        /// The default is Wrap, and the callback does not run for a default value, so the page
        /// width changes only once a value is set.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(RichTextBlock), new PropertyMetadata(TextWrapping.Wrap, new PropertyChangedCallback(OnTextWrappingChanged)));
        /// <summary>
        /// No change callback is registered, so this value is only stored by this class.
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.Register("TextTrimming", typeof(TextTrimming), typeof(RichTextBlock), new PropertyMetadata(TextTrimming.None));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// How text that does not fit is cut (SilverRichTextBlock cuts it by words or characters).
        /// </summary>
        public TextTrimming TextTrimming
        {
            get { return (TextTrimming)GetValue(TextTrimmingProperty); }
            set { SetValue(TextTrimmingProperty, value); }
        }

        private static void OnTextWrappingChanged(DependencyObject dependecyObject, DependencyPropertyChangedEventArgs e)
        {
            RichTextBlock richTextBlock = dependecyObject as RichTextBlock;
            // The document wraps at its page width: without wrapping, lines run as wide as they are.
            if (richTextBlock != null)
                richTextBlock.Document.PageWidth = (TextWrapping)e.NewValue == TextWrapping.NoWrap ? 100000 : double.NaN;
        }

        #endregion

        public RichTextBlock()
        {
            // Content is for display only; the user cannot edit it.
            this.IsReadOnly = true;
        }

        /// <summary>
        /// Foreground that was in use before the first override; null when no override is active.
        /// </summary>
        private Brush defaultForegroundBrush;
        /// <summary>
        /// Example: setting red saves the current brush, say black, and applies red; setting blue
        /// keeps black saved; a null brush restores black and clears the saved value, so the next
        /// override saves again.
        /// </summary>
        private void UpdateForegroundBrush(Brush newForegroundBrush)
        {
            if (newForegroundBrush != null)
            {
                if (defaultForegroundBrush == null)
                    defaultForegroundBrush = this.GetValue(RichTextBox.ForegroundProperty) as Brush;
                this.SetValue(RichTextBox.ForegroundProperty, newForegroundBrush);
            }
            else
            {
                if (defaultForegroundBrush != null)
                {
                    this.SetValue(RichTextBox.ForegroundProperty, defaultForegroundBrush);
                    defaultForegroundBrush = null;
                }
            }
        }
    }
}
