/*
 * A text-block component that carries a ValidationIssueType setting exposed as a client option. It
 * marks the inherited Text as PropertyHidden and overrides CssClass with its own backing field and
 * a CSS class dropdown.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components
{
    public class SilverFormValidationIssues : SilverTextBlock
    {
        private ValidationIssueType _issueType;

        [WritableValue]
        [ClientOption]
        public ValidationIssueType IssueType
        {
            get
            {
                return _issueType;
            }
            set
            {
                _issueType = value;
                OnPropertyChanged("IssueType");
            }
        }

        [PropertyHidden]
        public override string Text { get => base.Text; set => base.Text = value; }

        /// <summary>
        /// The override stores the class in its own field and does not call the base property, so a
        /// value held by the base class is not read here.
        /// </summary>
        private string cssClass;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public override string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
    }
}
