/*
 * Abstract base for form components bound to a single data name. It handles the DataName binding,
 * a per-instance DOM id, and translation between that name and the alias "Value" used by form
 * rules. Derived classes widen the binding by overriding GetDataNames and DataProviderProperties.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Utilities;
using ZalvoVia.Mvc.Host;

namespace Welnotec.Components
{
    public abstract class ContentBase<T> : NorbeTix.UI.Forms.SilverFormComponentBase, ISilverFormDataName, ISilverFormDataValidationLink, NorbeTix.UI.Forms.IFormRuleDataNameConverter
    {
        [PropertyHidden]
        public virtual string DataName { get; set; }

        [PropertyHidden]
        public virtual bool OverrideRequiredMessage { get; set; }

        [PropertyHidden]
        public virtual string RequiredMessage { get; set; }

        public virtual bool IsDataNameRequired { get { return true; } }

        /// <summary>
        /// Returns a one-element array even when DataName is null, so callers see an array holding
        /// null rather than an empty array.
        /// </summary>
        public virtual string[] GetDataNames()
        {
            return new[] { DataName };
        }

        [PropertyHidden]
        [ClientOption]
        public string[] AllDataNames
        {
            get { return GetDataNames(); }
        }

        protected ContentBase()
        {
            // Generate a default id so we always have one for DomId purposes
            InstanceId = Helpers.GenerateDomElementId();
        }

        public virtual string[] DataProviderProperties
        {
            get
            {
                return new string[] { nameof(DataName) };
            }
        }

        [ClientOption]
        public string InstanceId { get; set; }

        /// <summary>
        /// With DataName "Amount", FromFormRuleDataName("Value") gives "Amount" and
        /// ToFormRuleDataName("Amount") gives "Value"; any other name passes through unchanged. If
        /// DataName is null, ToFormRuleDataName maps null to "Value".
        /// </summary>
        public virtual string FromFormRuleDataName(string dataName)
        {
            if (dataName == "Value")
            {
                return this.DataName;
            }
            return dataName;
        }

        public virtual string ToFormRuleDataName(string dataName)
        {
            if (dataName == this.DataName)
            {
                return "Value";
            }
            return dataName;
        }
    }
}
