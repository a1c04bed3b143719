/*
 * Shows a themed block of comment text. Text is copied into the template's text block whenever it
 * changes, and again each time a template is applied. A change that arrives while no text block
 * exists is kept in the property.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
    [TemplatePart(Name = TextBlockElementName, Type = typeof(TextBox))]
    public class CommentBlock:Control
    {
        const string TextBlockElementName = "PART_TextBlock";

        TextBlock textBlock;

        public CommentBlock()
        {
            ThemeManager.SetStyleKey(this, "ChartsPrimitives.CommentBlock");
        }

        /// <summary>
        /// Text applied before the template is loaded is shown once the template is applied.
        /// </summary>
        private static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CommentBlock),
                new PropertyMetadata(string.Empty, OnUpdateText));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static void OnUpdateText(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CommentBlock oCommentBlock = d as CommentBlock;
            if (oCommentBlock == null) return;

            oCommentBlock.UpdateCommentText();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Direct cast: a part of another type throws, while a missing part leaves textBlock
            // null and UpdateCommentText then does nothing.
            textBlock = (TextBlock)GetTemplateChild(TextBlockElementName);
            UpdateCommentText();
        }

        private void UpdateCommentText()
        {
            if (textBlock == null) return;

            textBlock.Text = Text;
        }
    }
}
