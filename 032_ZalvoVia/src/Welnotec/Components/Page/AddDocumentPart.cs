/*
 * Exposes designer settings for a document-adding part: a CSS class from CssClassList and three
 * switches for specifying a title, specifying a description and existing documents. Each setter
 * stores the value and raises the inherited OnPropertyChanged on every assignment, with no
 * equality check.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Page;
using Plugin = NorbeTix.UI.Controls.SilverPart;

namespace Welnotec.Components.Page
{
    public class AddDocumentPart : Plugin
    {
        private string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList",SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                // Unlike the other setters, this one passes a literal instead of nameof. Renaming
                // CssClass therefore also requires changing this string, or listeners will no
                // longer match.
                OnPropertyChanged("CssClass");
            }
        }

        /// <summary>
        /// All three switches start false and are ordered 0, 1 and 2 in the Document category.
        /// </summary>
        private bool specifyTitle;

        [WritableValue]
        [PropertyClassification(0, "Specify Title", new string[] { "Document" })]
        public bool SpecifyTitle
        {
            get { return specifyTitle; }
            set
            {
                specifyTitle = value;
                OnPropertyChanged(nameof(SpecifyTitle));
            }
        }
        
        private bool specifyDescription;

        [WritableValue]
        [PropertyClassification(1, "Specify Description", new string[] { "Document" })]
        public bool SpecifyDescription
        {
            get { return specifyDescription; }
            set
            {
                specifyDescription = value;
                OnPropertyChanged(nameof(SpecifyDescription));
            }
        }

        private bool existingDocuments;

        [WritableValue]
        [PropertyClassification(2, "Existing Documents", new string[] { "Document" })]
        public bool ExistingDocuments
        {
            get { return existingDocuments; }
            set
            {
                existingDocuments = value;
                OnPropertyChanged(nameof(ExistingDocuments));
            }
        }
    }
}
