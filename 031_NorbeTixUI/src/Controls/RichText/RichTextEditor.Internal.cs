/*
 * Handles events from the inner rich text box and the toolbar actions that insert links and
 * images. Each insert button builds a default element and stores it in a ContextEditor's Tag. It
 * then opens that editor as a form over the element's properties in a window. When editing
 * completes, an accepted dialog wraps the element in an inline container and inserts it at the
 * selection start as one history step. SetSelectionProperty applies a formatting action to every
 * edit range of the selection, also as one history step.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using C1.Silverlight.RichTextBox;
using C1.Silverlight.RichTextBox.Documents;
using C1.Silverlight.SpellChecker;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.RichText.Internal;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.RichText
{
    public partial class RichTextEditor
    {
        #region UI event handlers

        private void OnTextChanged(object sender, C1TextChangedEventArgs e)
        {
            // Re-raises the box's change as the editor's own TextChanged, with empty arguments.
            if (TextChanged != null)
                TextChanged(this, EventArgs.Empty);
        }

        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Fires when a link (hyperlink or fieldhyperlink) is clicked with the appropriate keys when in ReadOnly mode
            if (e.Hyperlink != null)
                HtmlPage.Window.Invoke("open", Convert.ToString(e.Hyperlink.NavigateUri));
        }

        protected virtual void OnInsertLinkButtonClick(object sender, RoutedEventArgs e)
        {
            // Form-type editor over the element's reflected properties, so the user can change the
            // preset label and address before insertion.
            ContextEditor editor = new ContextEditor()
            {
                EditorType = TorveNor.ServiceLayer.Actions.Common.PropertyEditorType.Form
            };
            UIElement element = RichUIElementFactory.CreateLink("google it!", "http://www.google.com");
            editor.Tag = element;
            editor.SetContextBuilder(new KnownContextBuilder(new TorveNor.Design.Properties.ReflectionContextProvider(element)));

            editor.EditComplete += OnInsertItemEditorEditComplete;
            // The flag becomes true whenever ShowInWindow returns a window object, and callers
            // read it through IgnoreLostFocus.
            this.ignoreLostFocus = (null != editor.ShowInWindow("Create Link"));
        }

        protected virtual void OnInsertImageButtonClick(object sender, RoutedEventArgs e)
        {
            ContextEditor editor = new ContextEditor()
            {
                EditorType = TorveNor.ServiceLayer.Actions.Common.PropertyEditorType.Form
            };
            // The image starts as the themed "LogoImage" at 85 by 22, which the user then edits in
            // the form.
            UIElement element = RichUIElementFactory.CreateImage(ThemeManager.Instance.GetThemedImageByKey("LogoImage"), 85, 22);
            editor.Tag = element;
            editor.SetContextBuilder(new KnownContextBuilder(new TorveNor.Design.Properties.ReflectionContextProvider(element)));

            editor.EditComplete += OnInsertItemEditorEditComplete;
            this.ignoreLostFocus = (null != editor.ShowInWindow("Create Image"));
        }

        private void OnInsertItemEditorEditComplete(object sender, EventArgs e)
        {
            ContextEditor editor = sender as ContextEditor;
            // Unsubscribing here makes the handler run once per dialog, even if the same editor
            // raises EditComplete again.
            if (editor != null)
                editor.EditComplete -= OnInsertItemEditorEditComplete;
            // Only an accepted dialog inserts; a cancelled one still reaches the Focus call below.
            if (editor != null
               && editor.DialogResult == true
               && editor.Tag is UIElement)
            {
                C1InlineUIContainer inline = new C1InlineUIContainer();
                inline.Content = (UIElement)editor.Tag;
                // Elements that implement IRichUIElement get a reference to the inline container
                // that hosts them.
                if (editor.Tag is IRichUIElement)
                    ((IRichUIElement)editor.Tag).SetDesignContainer(inline);

                // Grouping makes the insertion a single entry in the document history, so one undo
                // removes it.
                using (new DocumentHistoryGroup(rte.DocumentHistory))
                {
                    rte.Selection.Start.InsertInline(inline);
                }
            }
            rte.Focus();
        }
        #endregion

        #region Properties setting
        /// <summary>
        /// A null action returns at once and does not refocus the box.
        /// </summary>
        protected void SetSelectionProperty(Action<C1TextRange> setterAction)
        {
            if (setterAction == null)
                return;

            using (new DocumentHistoryGroup(rte.DocumentHistory))
            {
                // A selection can span several edit ranges, so the action runs once per range, all
                // inside one history group.
                foreach (C1TextRange range in rte.Selection.EditRanges)
                {
                    setterAction(range);
                }
                rte.Focus();
            }
        }
        #endregion

        /// <summary>
        /// Clears both forms; the empty string passed to XmlText skips the colour rewrite in
        /// SetHtml.
        /// </summary>
        public void ClearText()
        {
            PlainText = string.Empty;
            XmlText = string.Empty;
        }
    }
}
