/*
 * Displays the validation issues of one other form control chosen in the designer. The designer
 * picks the control by component name from ValidationSources, while the component ID is what gets
 * written out. Each SourceControl change looks up the matching control and updates
 * SourceComponentId. After loading, ReadComplete reverses the lookup, recovering the name from the
 * stored ID.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Properties;
using NorbeTix.UI.Forms;
using Welnotec.Designers.Forms.Containers;

namespace Welnotec.Components
{
    public class SilverControlValidationIssues : SilverTextBlock, INotifyPropertyChanged, IReadComplete
    {
        /// <summary>
        /// Backing field for the chosen control's name. It is not written out itself, and
        /// ReadComplete rebuilds it from SourceComponentId.
        /// </summary>
        private string _sourceControl;
        public SilverControlValidationIssues()
        {
            // Placeholder text shown in the designer; the Text property is hidden from the
            // property grid below.
            this.Text = "Control Validation Display";
        }

        [PropertyHidden(true)]
        public string[] ValidationSources
        {
            get { return GetValidationControls().Select(r => r.ComponentName).ToArray(); }
        }
         
        [ClientOption, PropertyClassification(0, "Validation Source", new string[] { "Validations" }), SelectStringEditor("ValidationSources")]
        public string SourceControl
        {
            get { return _sourceControl; }
            set
            {
                _sourceControl = value;
                OnPropertyChanged("SourceControl");
            }
        }

        [ClientOption, WritableValue, PropertyHidden]
        public string SourceComponentId { get; set; }

        [ClientOption, PropertyHidden]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        private string cssClass;
        [ClientOption, WritableValue, PropertyClassification(-5, "Css Class", new string[]
        {
            "View"
        })]
        [SelectStringEditor("CssClassList")]
        public override string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                this.cssClass = value;
                base.OnPropertyChanged("CssClass");
            }
        }

        IEnumerable<IFormComponent> GetValidationControls()
        {
            var surface = Surface;
            // With no surface or root container, or with no Container, no candidates are offered.
            // Otherwise every data-producing form component with a non-blank name is offered.
            if (surface?.RootContainer != null)
            {
                var components = surface.FilterChildren<ISilverFormDataProducer>().OfType<IFormComponent>();
                if (Container != null)
                    return components
                        .Where(s => !string.IsNullOrWhiteSpace(s.ComponentName));
                return new IFormComponent[] { };
            }
            return new IFormComponent[] { };
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "SourceControl")
            {
                // If two controls share a name, the first one found is used; an unknown name
                // clears the stored ID.
                var cc = GetValidationControls().FirstOrDefault(d => d.ComponentName == SourceControl);
                if (cc != null)
                {
                    SourceComponentId = cc.ComponentId;
                }
                else
                {
                    SourceComponentId = null;
                }
            }
        }

        public void ReadComplete()
        {
            // The field is set directly, skipping OnPropertyChanged, so the stored ID is not
            // recomputed during load. If the ID no longer matches any control, the name is
            // cleared.
            var cc = GetValidationControls().FirstOrDefault(d => d.ComponentId == SourceComponentId);
            if (cc != null)
            {
                _sourceControl = cc.ComponentName;
            }
            else
            {
                _sourceControl = null;
            }
        }
    }

}
