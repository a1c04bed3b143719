/*
 * A form component that names a form data item holding an assignment ID and offers outcome buttons
 * for leaving the form. The designer reads its outcome paths from the button names plus a fixed
 * "Done" outcome. It reads its data inputs from DataName, which is declared as a single string
 * input once it is set. The component always reports a data name as required, while ConsumeData
 * does nothing with what it receives.
 */
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using System.Collections.Generic;
using System.Linq;


namespace Welnotec.Designers.Flows.Executioner
{
    [Writable]
    [ValidationRules]
    public class SilverFlowRunContainer : SilverFormComponentBase, ISilverFormOutcomePathProvider, ISilverFormDataConsumer
    {
        string dataName;
        [WritableValue]
        [EmptyStringRule]
        [PropertyClassification(10, "Assignment ID Data Name", new string[] { "Data" })]
        public string DataName
        {
            get
            {
                return this.dataName;
            }
            set
            {
                this.ChangeProperty(ref this.dataName, value, "DataName");
            }
        }

        [PropertyHidden]
        public bool OverrideRequiredMessage { get; set; }
        [PropertyHidden]
        public string RequiredMessage { get; set; }

        /// <summary>
        /// Defaults to two buttons, and each name becomes an outcome path through
        /// PossibleOutcomeNames.
        /// </summary>
        private string[] buttons = new string[] { "Skip", "Close" };
        [WritableValue]
        [PropertyClassification(20, "Buttons", new string[] { "Data" })]
        public string[] Buttons
        {
            get
            {
                return this.buttons;
            }
            set
            {
                this.ChangeProperty(ref this.buttons, value, "Buttons");
            }
        }

        public string[] PossibleOutcomeNames
        {
            get
            {
                // Null buttons count as none, and "Done" is always appended last: the default
                // buttons give Skip, Close, Done, and null gives just Done.
                return (this.buttons ?? new string[0]).Concat(new string[] { "Done" }).ToArray();
            }
        }

        string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        public bool IsDataNameRequired
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the name even when it is null or blank, unlike InputData, which leaves a blank
        /// name out.
        /// </summary>
        public virtual string[] GetDataNames()
        {
            return new[] { this.DataName };
        }

        public object ConsumeDataReturnValue
        {
            get;
            set;
        }

        public void ConsumeData(IDictionary<string, object> data)
        {
        }

        public TorveNor.Design.Flow.Mapping.DataDescription[] InputData
        {
            get
            {
                List<TorveNor.Design.Flow.Mapping.DataDescription> ret = new List<TorveNor.Design.Flow.Mapping.DataDescription>();
                // With a blank DataName the array is empty, so no input is declared until a name
                // is entered.
                if (!string.IsNullOrWhiteSpace(this.DataName))
                    ret.Add(new TorveNor.Design.Flow.Mapping.DataDescription(new TorveNor.Design.Flow.Mapping.QuameVex(typeof(string)), this.DataName, false, false, true));
                return ret.ToArray();
            }
        }

        public virtual string[] DataProviderProperties
        {
            get
            {
                // Names the property that holds the consumed data name, the same value
                // GetDataNames returns.
                return new string[] { "DataName" };
            }
        }

    }
}
