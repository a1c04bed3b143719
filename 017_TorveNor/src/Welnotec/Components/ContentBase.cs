/*
 * Lets form rules refer to a component's own value as "Value" by mapping DataName to that name and
 * back, and passes any other name through unchanged. DataName and the required-message settings
 * are hidden client options. GetDataNames returns just DataName unless a subclass overrides it,
 * and AllDataNames reads through it so the client gets the overridden list.
 */
namespace Welnotec.Components
{
    using NorbeTix.UI.Forms;
    using TorveNor.Design;
    using NorbeTix.UI.Core.FormDesignerModel;
    using TorveNor.Design.Properties;

    public abstract class ContentBase<T> : SilverFormComponentBase, ISilverFormDataName, IFormRuleDataNameConverter, ISilverFormDataValidationLink
    {
        public virtual string ToFormRuleDataName(string dataName)
        {
            // If DataName is null, a null input also matches and becomes "Value".
            if (dataName == this.DataName)
            {
                return "Value";
            }
            return dataName;
        }

        /// <summary>
        /// Reverses ToFormRuleDataName, so a DataName that round-trips through both comes back
        /// unchanged.
        /// </summary>
        public virtual string FromFormRuleDataName(string dataName)
        {
            if (dataName == "Value")
            {
                return this.DataName;
            }
            return dataName;
        }

        [PropertyHidden]
        [ClientOption]
        public virtual string DataName { get; set; }

        [PropertyHidden]
        [ClientOption]
        public virtual bool OverrideRequiredMessage { get; set; }

        [PropertyHidden]
        [ClientOption]
        public virtual string RequiredMessage { get; set; }

        public virtual bool IsDataNameRequired
        {
            get { return true; }
        }

        public virtual string[] GetDataNames()
        {
            return new string[] { DataName };
        }

        [PropertyHidden]
        [ClientOption]
        public string[] AllDataNames
        {
            get
            {
                return this.GetDataNames();
            }
        }
    }
}
