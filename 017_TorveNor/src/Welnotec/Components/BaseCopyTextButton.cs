/*
 * Designer component that names another form control as its text source. The designer offers
 * candidate names through CopyTextSourceControls, which lists the named ICopyTextSourceControl
 * children of the form surface. When SourceControl changes, the OnPropertyChanged override looks
 * that name up and stores the matching ComponentId in SourceComponentId. That id is sent to the
 * client together with CssClass. Validation reports a fatal issue while no source is chosen.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor;
using Welnotec.Designers.Forms.Containers;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components
{
    public class BaseCopyTextButton : ContentBase<object>
    {
        private string sourceControl;
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(2, "Source Control", new string[] { "Common Properties" })]
        [TorveNor.Design.Properties.SelectStringEditor("CopyTextSourceControls", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string SourceControl
        {
            get { return this.sourceControl; }
            set
            {
                this.sourceControl = value;
                this.OnPropertyChanged("SourceControl");
            }
        }

        private string cssClass;
        [ClientOption]
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(-5, "Css Class", "View")]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        /// <summary>
        /// Derived from SourceControl rather than edited directly; because it is an auto property,
        /// setting it raises no change notice.
        /// </summary>
        [ClientOption]
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [TorveNor.Design.Properties.PropertyHidden]
        public string SourceComponentId { get; set; }

        [TorveNor.Design.Properties.PropertyHidden]
        public string[] CopyTextSourceControls
        {
            get
            {
                return this.GetCopyTextSourceControls().Select(r => r.ComponentName).ToArray();
            }
        }

        /// <summary>
        /// Candidates exist only while the button is on a surface that has a root container and the
        /// button itself has a container. In every other case the result is empty, so SourceControl
        /// resolves to no id.
        /// </summary>
        private IEnumerable<IFormComponent> GetCopyTextSourceControls()
        {
            var surface = this.Surface;
            if (surface == null || surface.RootContainer == null)
            {
                return new IFormComponent[0];
            }
            var copyTextControls = surface.FilterChildren<ICopyTextSourceControl>();

            if (this.Container != null)
            {
                // Unnamed controls are dropped because both the dropdown and the lookup work by
                // name.
                return copyTextControls.Where(s => !string.IsNullOrWhiteSpace(s.ComponentName));
            }

            IEnumerable<IFormComponent> returnComponents = new IFormComponent[0];

            return returnComponents;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "SourceControl")
            {
                // The first control with a matching name wins. If none matches, including when
                // SourceControl is null, the id is cleared so an outdated id is not sent.
                var c = this.GetCopyTextSourceControls().FirstOrDefault(d => d.ComponentName == this.SourceControl);
                if (c != null)
                {
                    this.SourceComponentId = c.ComponentId;
                }
                else
                {
                    this.SourceComponentId = null;
                }
            }
        }

        /// <summary>
        /// Base issues come first; the source check adds one issue at BreakLevel.Fatal.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> ret = new List<ValidationIssue>();
            ret.AddRange(base.GetValidationIssues());
            // Null, empty and whitespace-only selections are all rejected.
            if (string.IsNullOrWhiteSpace(this.SourceControl))
            {
                ret.Add(new ValidationIssue(this.SourceControl, "Source Control must be selected", null, BreakLevel.Fatal, "SourceControl"));
            }
            return ret.ToArray();
        }
    }
}
