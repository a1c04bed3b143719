/*
 * Text block that shows validation issues for a chosen source control; its text is hidden from the
 * property grid and starts as "Validation control".
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components
{
	public class SilverControlValidationIssues : SilverTextBlock
	{
		/// <summary>
		/// Chosen from the list named "ValidationSources"; not marked writable, unlike
		/// SourceComponentId.
		/// </summary>
		[PropertyClassification(0, "Validation Source", new [] {"Validations"})]
		[SelectStringEditor("ValidationSources")]
		public string SourceControl { 
			get {
				return this._sourceControl;
			} 
			set{
				this._sourceControl = value; 
				this.OnPropertyChanged("SourceControl"); 
			}
		}
		private string _sourceControl;

		[WritableValue]
		[PropertyHidden]
		public string SourceComponentId { get; set; }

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

        /// <summary>
        /// Keeps its own CSS class field instead of the base one.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] {"View"})]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public override string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        private string cssClass;

		public SilverControlValidationIssues(){
			this.Text = "Validation control";
		}
	}
}
