using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Controls.RichText.Internal;

namespace NorbeTix.UI.Controls.RichText
{
    /// <summary>
    /// Read-only rich text view that fills itself from the Xml property and can take a designer
    /// foreground colour.
    /// </summary>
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
                // Every change of Xml rebuilds the blocks with the runtime setting.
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
                Brush brush = DesignerColorUtilities.ConvertToBrush(e.NewValue as DesignerColor);
                richTextBlock.UpdateForegroundBrush(brush);
            }
        }

        #endregion

        public RichTextBlock()
        {
            this.IsReadOnly = true;
        }

        /// <summary>
        /// Holds the brush in place before the first override, so clearing the designer colour can
        /// restore it.
        /// </summary>
        private Brush defaultForegroundBrush;
        private void UpdateForegroundBrush(Brush newForegroundBrush)
        {
            if (newForegroundBrush != null)
            {
                // Saved only once, so a second designer colour does not overwrite the true default
                // with the first override.
                if (defaultForegroundBrush == null)
                    defaultForegroundBrush = this.GetValue(RichTextBox.ForegroundProperty) as Brush;
                this.SetValue(RichTextBox.ForegroundProperty, newForegroundBrush);
            }
            else
            {
                // With no saved default, nothing was overridden and the foreground is left as it
                // is.
                if (defaultForegroundBrush != null)
                {
                    this.SetValue(RichTextBox.ForegroundProperty, defaultForegroundBrush);
                    defaultForegroundBrush = null;
                }
            }
        }
    }
}
