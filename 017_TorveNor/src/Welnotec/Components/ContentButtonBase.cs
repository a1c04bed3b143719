/*
 * Keeps a button's caption (Text) and its outcome name (OutcomePathName) in step while
 * SyncTextAndPath is on. Each falls back to a default when blank: a blank outcome name becomes
 * GetDefaultOutcomeName, which is the component name, and a blank Text becomes the outcome name.
 * The setters of Text and OutcomePathName call each other, and the loop stops because the copy
 * happens only when ChangeProperty reports a change. Quick edit sets the outcome name first and
 * then builds the component name from it.
 */
using TorveNor.Design;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace Welnotec.Components
{
    public class ContentButtonBase<T> : ContentBase<T>, IContentButton, IActionableFormComponent, IComponentQuickEdit, IComponentReplacement
    {
        private ButtonActionType buttonActionType;

        [PropertyClassification(0, "ButtonActionType", new[] { "Behavior" })]
        public virtual ButtonActionType ButtonActionType
        {
            get { return this.buttonActionType; }
            set
            {
                this.buttonActionType = value;
                this.OnPropertyChanged("ButtonActionType");
            }
        }

        /// <summary>
        /// Starts true, so a new button has Text and outcome name linked.
        /// </summary>
        protected bool syncTextAndPath = true;

        protected string outcomePathName = null;

        private string text;

        [ClientOption]
        [WritableValue]
        public virtual string Text
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.text))
                {
                    // The getter stores the fallback in the field, so Text stays fixed after this
                    // read even if the outcome name changes later while sync is off.
                    this.text = this.OutcomePathName;
                }

                return this.text;
            }
            set
            {
                // taking advantage of the short circuiting of this code
                if (this.ChangeProperty(ref this.text, value, "Text") && this.SyncTextAndPath)
                {
                    this.OutcomePathName = this.text;
                }
            }
        }

        [ClientOption]
        [EmptyStringRule]
        [WritableValue]
        [PropertyClassification(0, "Name", new string[] { "Common Properties" })]
        public override string ComponentName
        {
            get
            {
                return base.ComponentName;
            }
            set
            {
                base.ComponentName = value;
                this.OnPropertyChanged("ComponentName");
            }
        }

        [ClientOption]
        [EmptyStringRule]
        [WritableValue]
        [OutcomePathNameValidation]
        [PropertyClassification(10, "Outcome Name", new[] { "Common Properties" })]
        [PropertyHiddenByValue("SyncTextAndPath", true)]
        public virtual string OutcomePathName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.outcomePathName))
                {
                    // Stored in the field, so later reads return this name even if ComponentName
                    // changes afterwards.
                    this.outcomePathName = this.GetDefaultOutcomeName();
                }
                return outcomePathName;
            }
            set
            {
                // Save the current name in case we need to use it when copying to Text and it was empty.
                string currentOutcomePathName = this.outcomePathName;
                // taking advantage of the short circuiting of this code
                if (ChangeProperty(ref this.outcomePathName, value, "OutcomePathName"))
                {
                    if (this.SyncTextAndPath)
                    {
                        this.Text = this.outcomePathName;
                    }
                    // A blank new value is reported as the getter's fallback: setting "" while
                    // ComponentName is "Submit" passes "Submit" as the new name, after Text has
                    // already been synced to "".
                    this.OnOutComePathChanged(currentOutcomePathName, string.IsNullOrWhiteSpace(value) ? this.OutcomePathName : value);
                }
            }
        }

        [ClientOption]
        [PropertyClassification(9, "Sync Text with Outcome Name", new string[] { "Common Properties" })]
        public virtual bool SyncTextAndPath
        {
            get
            {
                return this.syncTextAndPath;
            }
            set
            {
                // taking advantage of the short circuiting of this code
                if (this.ChangeProperty(ref this.syncTextAndPath, value, "SyncTextAndPath") && this.syncTextAndPath)
                {
                    this.Text = this.OutcomePathName;
                }
            }
        }

        public virtual void SetQuickEditValue(string value)
        {
            // The value "Approve" with QuickComponentName "X" sets the outcome name to "Approve"
            // and ComponentName to "Approve [X]".
            this.OutcomePathName = value;
            this.ComponentName = value + " [" + this.QuickComponentName + "]";
        }

        public virtual bool CanGenerateLabel
        {
            get
            {
                return false;
            }
        }

        public virtual string EditorWatermark
        {
            get
            {
                return "Set Action Outcome Name";
            }
        }

        string[] IComponentReplacement.GetMergeProperties()
        {
            return new[] { "ButtonActionType", "OutcomePathName", "UseFormFont", "ButtonActionType" };
        }

        /// <summary>
        /// Subclasses override this to change the fallback used when the outcome name is blank.
        /// </summary>
        protected virtual string GetDefaultOutcomeName()
        {
            return this.ComponentName;
        }
    }
}
