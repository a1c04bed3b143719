/*
 * Exposes three designer settings for a comment-adding part: a CSS class picked from CssClassList,
 * which comments to show, and whether a rich text editor is used. Each setter stores the value and
 * raises the inherited OnPropertyChanged through nameof, so a rename keeps the notified name in
 * step. It raises on every assignment, even when the value is unchanged.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Page;
using Plugin = NorbeTix.UI.Controls.SilverPart;

namespace Welnotec.Components.Page
{
    public class AddCommentPart : Plugin
    {
        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged(nameof(CssClass));
            }
        }

        /// <summary>
        /// Holds the default ShowCommentsOptions value until the setter assigns one.
        /// </summary>
        private ShowCommentsOptions showComments;

        [WritableValue]
        [PropertyClassification(0, "Show Comments", new string[] { "Comment Settings" })]
        public ShowCommentsOptions ShowComments
        {
            get { return showComments; }
            set
            {
                showComments = value;
                OnPropertyChanged(nameof(ShowComments));
            }
        }

        private bool useRichTextEditor;

        [WritableValue]
        [PropertyClassification(1, "Use Rich Text Editor", new string[] { "Comment Settings" })]
        public bool UseRichTextEditor
        {
            get { return useRichTextEditor; }
            set
            {
                useRichTextEditor = value;
                OnPropertyChanged(nameof(UseRichTextEditor));
            }
        }
    }
}
