/*
 * Holds the designer setting for a button behavior that copies text from another control on the
 * form. The designer picks a source by name from a dropdown fed by CopyTextSourceControls, which
 * lists the copyable, named components found through the attached Surface. Setting SourceControl
 * then resolves that name to the component's id in SourceComponentId, which is the value passed to
 * the client. GetValidationIssues adds a fatal issue while no source has been chosen.
 */
using System.Collections.Generic;
using System.Linq;
using Welnotec.Components;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using NorbeTix;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.Flow.Mapping;
using System.Text.Json.Serialization;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased.Button
{
    [ClientOptionProvider]
    public class CopyTextBehaviorProvider : BaseBehaviorProvider, ISurfaceAware
    {
        public const string NAME = "Copy Text";

        private string sourceControl;

        [WritableValue]
        [PropertyClassification(1, "Source Control", "Behavior")]
        [SelectStringEditor("CopyTextSourceControls", SelectStringEditorType.DropdownList, true)]
        public string SourceControl
        {
            get { return sourceControl; }
            set
            {
                this.sourceControl = value;
                this.OnPropertyChanged(nameof(this.SourceControl));
            }
        }

        /// <summary>
        /// Filled only by OnPropertyChanged when SourceControl changes. Attaching a Surface later
        /// does not resolve the id again, so a name chosen before the surface existed keeps a null
        /// id.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public string SourceComponentId { get; set; }


        [PropertyHidden]
        public string[] CopyTextSourceControls
        {
            // Returns names only. The SelectStringEditor on SourceControl refers to this property
            // by its name.
            get { return this.GetCopyTextSourceControls().Select(r => r.ComponentName).ToArray<string>(); }
        }

        [JsonIgnore]
        [PropertyHidden]
        public IFormSurface Surface
        {
            get { return this.surface; }
            set
            {
                this.surface = value;
                this.OnPropertyChanged(nameof(this.Surface));
            }
        }

        private IFormSurface surface;
        /// <summary>
        /// Returns an empty list when there is no surface, no root container, or FilterChildren
        /// yields null. Components with a blank ComponentName are dropped so that every entry can
        /// be chosen by name.
        /// </summary>
        private IEnumerable<IFormComponent> GetCopyTextSourceControls()
        {
            if (this.Surface != null && this.Surface.RootContainer != null)
            {
                var copyTextControls = this.Surface.FilterChildren(x => (x is ICopyTextSourceControl) && (x as ICopyTextSourceControl).IsCopyable);

                if (copyTextControls != null)
                    return copyTextControls.Where(s => !string.IsNullOrWhiteSpace(s.ComponentName));

                return new List<IFormComponent>();
            }

            return new List<IFormComponent>();
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(SourceControl))
            {
                // Names are matched exactly and the first match wins. If two copyable controls
                // share a name, the one FilterChildren returns first supplies the id. A name with
                // no match, or no surface, clears the id to null.
                var sourceControl = GetCopyTextSourceControls().FirstOrDefault<IFormComponent>(d => d.ComponentName == this.SourceControl);

                if (sourceControl != null)
                {
                    this.SourceComponentId = sourceControl.ComponentId;
                }
                else
                {
                    this.SourceComponentId = null;
                }
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            var list = new List<ValidationIssue>();
            list.AddRange(base.GetValidationIssues());

            // Only null is checked here, and the issue is Fatal.
            if (this.SourceControl == null)
            {
                list.Add(new ValidationIssue(SourceControl, "Source Control must be selected", null, BreakLevel.Fatal, "SourceControl"));
            }

            return list.ToArray();
        }
    }
}
