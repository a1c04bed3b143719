/*
 * Defines a form component that feeds a SilverFormStepsList object. It takes the current step and
 * the list of step names either from named flow inputs or from a static list set in the designer.
 * Both input names default to text built from DataName when left empty. InputData describes the
 * inputs the component expects. ConsumeData reads those inputs from a dictionary, copies them into
 * TypedContent and exposes the result through ConsumeDataReturnValue.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.OutcomeScenarios;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components
{
    /// <summary>
    /// A control that shows a vertical wizard from a list of available steps.
    /// </summary>
    public class SilverFormSteps : ContentBase<object>
    {
        private string currentStepDataName;
        private string inputDataName;
        private bool staticListItems;
        private string[] items;
        private string cssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Selected Item DataName", new string[] { "Input Data" })]
        public string CurrentStepDataName
        {
            // An empty setting falls back to a name built from DataName. For example, DataName
            // "Order" gives "Selected Item Order", so this getter never returns an empty string.
            get { return string.IsNullOrEmpty(this.currentStepDataName) ? $"Selected Item {DataName}" : this.currentStepDataName; }
            set
            {
                this.currentStepDataName = value;
                this.OnPropertyChanged("CurrentStepDataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "List Items DataName", new string[] { "Input Data" })]
        [PropertyHiddenByValue("StaticListItems", true, true)]
        public string InputDataName
        {
            // Falls back the same way. For example, DataName "Order" gives "List Items Order".
            get { return string.IsNullOrEmpty(this.inputDataName) ? $"List Items {DataName}" : this.inputDataName;  }
            set
            {
                this.inputDataName = value;
                this.OnPropertyChanged("InputDataName");
            }
        }

        [PropertyClassification(2, "Static List Items", new string[] { "Input Data" })]
        [WritableValue]
        public bool StaticListItems
        {
            get { return this.staticListItems; }
            set
            {
                // Switching static items off clears Items first, through its setter, so no stale
                // static list is kept.
                if (!value)
                    this.Items = null;
                this.staticListItems = value;
                this.OnPropertyChanged("StaticListItems");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "List Items", new string[] { "Input Data" })]
        [PropertyHiddenByValue("StaticListItems", true, false)]
        public string[] Items
        {
            // Never returns null; an unset list reads as an empty array.
            get { return this.items ?? new string[0]; }
            set
            {
                this.items = value;
                this.OnPropertyChanged("Items");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        public object ConsumeDataReturnValue { get; set; }

        public void ConsumeData(IDictionary<string, object> data)
        {
            // A value that is not a string becomes null through the as cast, and that null is
            // still assigned as the current step.
            if (!string.IsNullOrEmpty(CurrentStepDataName) && data.ContainsKey(CurrentStepDataName))
            {
                var currentStep = data[CurrentStepDataName] as string;
                TypedContent.CurrentStep = currentStep;
            }
            // The dynamic list input is read only when static items are off.
            if (!string.IsNullOrEmpty(InputDataName) && data.ContainsKey(InputDataName) && !StaticListItems)
            {
                // A value of another type makes the cast throw. A null value throws an exception
                // that names the input.
                var stepItems = (string[])data[InputDataName];
                if (stepItems == null)
                    throw new Exception(string.Format("object passed in on {0} input is null", InputDataName));

                TypedContent.ItemsSource = stepItems.ToList();
            }
            // With static items on, the designer-set list replaces the items source.
            if (Items != null && StaticListItems)
            {
                TypedContent.ItemsSource = Items.ToList();
            }

            // Hands back the same TypedContent instance, not a copy, so later calls change what
            // callers already hold.
            ConsumeDataReturnValue = this.TypedContent;
        }

        /// <summary>
        /// A single instance per component; each ConsumeData call changes it in place.
        /// </summary>
        public SilverFormStepsList TypedContent = new SilverFormStepsList();

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> descs = new List<DataDescription>();
                if (!string.IsNullOrEmpty(this.CurrentStepDataName))
                    descs.Add(new DataDescription((QuameVex)typeof(string), this.CurrentStepDataName, false, false, true));
                if (!StaticListItems && !string.IsNullOrEmpty(this.InputDataName))
                    descs.Add(new DataDescription((QuameVex)typeof(string), this.InputDataName, true, false, true));

                // Returns null rather than an empty array when no input is described.
                return descs.Count > 0 ? descs.ToArray() : null;
            }
        }

    }
}
