/*
 * Holds a list of step names and the currently selected step for a form. The list comes either
 * from Items typed in the designer, when StaticListItems is on, or from the form data entry named
 * by InputDataName. The selected step comes from the entry named by CurrentStepDataName.
 * ConsumeData and SetControlValue fill the private _steps and _currentStep fields, and
 * ControlValues hands both back out. InputData declares which named entries the component reads.
 */
using System.Collections.Generic;
using Welnotec.Components;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components
{
    public class SilverFormSteps : ContentBase<object>, ISilverFormDataConsumer, IDataConsumer
    {
        private string[] _steps;
        private string _currentStep;

        private string currentStepDataName;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Selected Item DataName", new string[] { "Input Data" })]
        public string CurrentStepDataName
        {
            // With no explicit name set, the getter derives one from DataName. For example, a
            // DataName of "Order" gives "Selected Item Order". Because of the prefix, the getter
            // never returns an empty string.
            get
            {
                if (string.IsNullOrEmpty(currentStepDataName))
                {
                    return "Selected Item " + DataName;
                }
                return currentStepDataName;
            }
            set { currentStepDataName = value; OnPropertyChanged("CurrentStepDataName"); }
        }

        private string inputDataName;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "List Items DataName", new string[] { "Input Data" })]
        [PropertyHiddenByValue("StaticListItems", true, true)]
        [FormDataPickerEditor(false)]
        public string InputDataName
        {
            // Falls back to "List Items " plus DataName in the same way, so a DataName of "Order"
            // yields "List Items Order".
            get
            {
                if (string.IsNullOrEmpty(inputDataName))
                {
                    return "List Items " + DataName;
                }
                return inputDataName;
            }
            set { inputDataName = value; OnPropertyChanged("InputDataName"); }
        }

        private bool staticListItems = false;

        [ClientOption]
        [PropertyClassification(2, "Static List Items", new string[] { "Input Data" })]
        [WritableValue]
        public bool StaticListItems
        {
            get { return staticListItems; }
            set
            {
                // Switching static items off discards the typed list so that it cannot later be
                // mistaken for current data. Items raises its own change notice before this
                // property's notice.
                if (!value)
                    Items = null;
                staticListItems = value;
                OnPropertyChanged("StaticListItems");
            }
        }

        private string[] items;
        [WritableValue]
        [PropertyClassification(3, "List Items", new string[] { "Input Data" })]
        [PropertyHiddenByValue("StaticListItems", true, false)]
        public string[] Items
        {
            // Reads never return null. An unset list appears as an empty array, while the backing
            // field may still hold null.
            get { return items ?? new string[] { }; }
            set { items = value; OnPropertyChanged("Items"); }
        }

        private string cssClass;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public void ConsumeData(IDictionary<string, object> data)
        {
            // A value that is not a string becomes null through the as cast. A missing key leaves
            // the previous selection in place.
            if (!string.IsNullOrEmpty(CurrentStepDataName) && data.ContainsKey(CurrentStepDataName))
            {
                _currentStep = data[CurrentStepDataName] as string;
            }
            // Incoming list data is taken only in non-static mode. A value that is not a string
            // array becomes an empty array rather than null.
            if (!string.IsNullOrEmpty(InputDataName) && data.ContainsKey(InputDataName) && !StaticListItems)
            {
                _steps = data[InputDataName] as string[] ?? new string[] { };
            }
            // Items never returns null, so this branch runs whenever StaticListItems is true. It
            // copies the raw field, which can be null if no items were ever assigned.
            if (Items != null && StaticListItems)
            {
                _steps = items;
            }
        }

        public DataDescription[] InputData
        {
            // The selected-step entry is listed whenever its name is non-empty, which the getter
            // guarantees. The list entry is added only in non-static mode. The result is null
            // rather than an empty array when nothing was added.
            get
            {
                List<DataDescription> dataDescriptions = new List<DataDescription>();

                if(!string.IsNullOrEmpty(this.CurrentStepDataName))
                {
                    dataDescriptions.Add(new DataDescription(typeof(string), this.CurrentStepDataName, false, false, true));
                }

                if(!this.StaticListItems && !string.IsNullOrEmpty(this.InputDataName))
                {
                    dataDescriptions.Add(new DataDescription(typeof(string), this.InputDataName, true, false, true));
                }

                if (dataDescriptions.Count > 0)
                {
                    return dataDescriptions.ToArray();
                }
                return null;
            }
        }

        [PropertyHidden]
        public override DataPair[] ControlValues
        {
            get
            {
                // The steps are published under a key built from ComponentId, for example
                // "_steps_abc" for id "abc", so that each instance has a distinct key. The
                // selected step goes out under the same name it is read from.
                return new DataPair[]
                {
                    new DataPair(CurrentStepDataName, _currentStep),
                    new DataPair("_steps_" + ComponentId, _steps)
                };
            }
        }

        /// <summary>
        /// A null or empty dictionary leaves both fields unchanged. Unlike ConsumeData, this method
        /// does not check StaticListItems. A non-null list value that is not a string array sets
        /// _steps to null.
        /// </summary>
        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            if (dataDictionary == null || dataDictionary.Count == 0)
                return;
            var step = dataDictionary[InputDataName];
            if (step != null)
            {
                this._steps = step as string[];
            }
            var selectedStep = dataDictionary[CurrentStepDataName];
            if (selectedStep != null)
            {
                this._currentStep = selectedStep as string;
            }
        }

        public SilverFormStepsList TypedContent = new SilverFormStepsList();

        public object ConsumeDataReturnValue { get; set; }
    }
}
