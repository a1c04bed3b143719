/*
 * Displays the SuggestionEntity found in its DataContext through template parts that
 * SuggestionListBox assigns, and it bolds matches of a search string in the entity name.
 * DisplayEntity has to run before HighlightItem; the isEntityDisplayed flag turns any earlier
 * highlight into a no-op. HighlightText rebuilds the name as runs: plain text before each match,
 * then the match in bold with the highlight brush, and finally the remainder. In partial mode the
 * search string loses characters from its end until some prefix matches.
 */
using C1.Silverlight.RichTextBox;
using NorbeTix.UI.Controls.RichText;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace NorbeTix.UI.Controls
{
    public class SuggestionListBoxItem : ListBoxItem
    {
        public static readonly DependencyProperty IsLastProperty
            = DependencyProperty.Register("IsLast", typeof(bool), typeof(SuggestionListBoxItem), new PropertyMetadata(false));

        /// <summary>
        /// Set by DisplayEntity and never reset.
        /// </summary>
        private bool isEntityDisplayed = false;
        private TextBlock textBlockName;
        private TextBlock textBlockType;
        private C1RichTextBox richDescription;
        private Brush highlightBrush;
        private bool hightlightPartialMatches;

        #region Properties
       
        public TextBlock TextBlockName
        {
            get { return textBlockName; }
            internal set { textBlockName = value; }
        }

        public TextBlock TextBlockType
        {
            get { return textBlockType; }
            internal set { textBlockType = value; }
        }
        public C1RichTextBox RichDescription
        {
            get { return richDescription; }
            internal set { richDescription = value; }
        }

        public bool IsLast
        {
            get
            {
                return (bool)GetValue(IsLastProperty); 
            }
            set
            {
                SetValue(IsLastProperty, value);
            }
        }


        public Brush HighlightBrush
        {
            get { return highlightBrush; }
            set { highlightBrush = value; }
        }

        public bool HightlightPartialMatches
        {
            get { return hightlightPartialMatches; }
            set { hightlightPartialMatches = value; }
        }

        /// <summary>
        /// Null when DataContext is not a SuggestionEntity.
        /// </summary>
        public SuggestionEntity SuggestionEntity
        {
            get 
            {
                return this.DataContext as SuggestionEntity;
            }
        }

        #endregion

        /// <summary>
        /// Copies the brush and the current highlight text from the list box, but it leaves the
        /// partial-match flag as it is.
        /// </summary>
        internal void SetHighlighterSource(SuggestionListBox source)
        {
            HighlightBrush = source.HighlightBrush;
            DisplayEntity();
            HighlightItem(source.HighlightText);
        }

        internal void DisplayEntity()
        {
            TextBlockName.Text = this.SuggestionEntity.EntityName;
            TextBlockType.Text = this.SuggestionEntity.EntityType;
            RichAreaUtils.SetHtml(this.RichDescription, this.SuggestionEntity.Description);
            // The description box is visible only if the HTML produced some text.
            RichDescription.Visibility = (this.RichDescription.Text.Length > 0) ? Visibility.Visible : Visibility.Collapsed;
            isEntityDisplayed = true;
        }

        internal void HighlightItem(string highlightText)
        {
            if (!isEntityDisplayed)
                return;
            
            // Only the name is highlighted; the type and the description are shown as they are.
            HighlightText(TextBlockName, this.SuggestionEntity.EntityName, highlightText);
        }

        private void HighlightText(TextBlock textBlock, string text, string hightlightedText)
        {
            // Returns before clearing Inlines, so an empty search string leaves any earlier runs
            // and bolding in place.
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(hightlightedText))
                return;

            textBlock.Inlines.Clear();
            String leftText;
            String matchSubText;

            int startPosition = text.IndexOf(hightlightedText, StringComparison.CurrentCultureIgnoreCase);
            if (HightlightPartialMatches)
            {
                // Example: searching "repx" in "Monthly Report" finds nothing, so the search
                // shrinks to "rep", which is found at index 8. If the search shrinks to empty, no
                // match is marked.
                while (hightlightedText.Length > 0 && startPosition == -1)
                {
                    hightlightedText = hightlightedText.Substring(0, hightlightedText.Length - 1);
                    startPosition = text.IndexOf(hightlightedText, StringComparison.CurrentCultureIgnoreCase);
                }
            }
            
            // For "Monthly Report" and "rep", one pass adds "Monthly " and bold "Rep" and leaves
            // "ort", which has no further match; the search then continues in that remainder,
            // always case-insensitively.
            while (hightlightedText.Length > 0 && startPosition != -1)
            {
                leftText = text.Substring(0, startPosition);
                matchSubText = text.Substring(startPosition, hightlightedText.Length);
                text = text.Substring(startPosition + hightlightedText.Length);
                Run leftRun = new Run();
                leftRun.Text = leftText;
                Run highlightedRun = new Run();
                highlightedRun.Text = matchSubText;
                highlightedRun.FontWeight = System.Windows.FontWeights.Bold;
                highlightedRun.Foreground = HighlightBrush;

                textBlock.Inlines.Add(leftRun);
                textBlock.Inlines.Add(highlightedRun);
                startPosition = text.IndexOf(hightlightedText, StringComparison.CurrentCultureIgnoreCase);
            }

            // Always added: it holds the text after the last match, or the whole name when nothing
            // matched.
            Run rightRun = new Run();
            rightRun.Text = text;
            textBlock.Inlines.Add(rightRun);
        }
    }
}
