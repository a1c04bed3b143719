/*
 * Defines a text block variant that adds a stored IssueType setting and hides the inherited Text
 * from the designer while passing it through. It also replaces CssClass with its own backing
 * field.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Components
{
    public class SilverFormValidationIssues : SilverTextBlock
    {
        private ValidationIssueType _issueType;
        private string cssClass;

        [WritableValue]
        [ClientOption]
        public ValidationIssueType IssueType
        {
            get { return this._issueType; }
            set
            {
                this._issueType = value;
                OnPropertyChanged("IssueType");
            }
        }
        [PropertyHidden]
        public override string Text
        {
            get
            {
                return base.Text;
            }

            set
            {
                base.Text = value;
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public override string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }
    }
}
