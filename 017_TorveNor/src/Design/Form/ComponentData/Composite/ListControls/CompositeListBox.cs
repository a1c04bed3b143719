/*
 * Describes a list box form component whose selection mode is an editable property: OutputType
 * drives both GetOutputType and the client-side IsMultiSelect flag. When a type and DataName are
 * set, OutcomeScenarios declares that data for every required or optional output path. ProduceData
 * and ServerData supply that data as a typed array built from the bound item values. The component
 * also adds container, item and selected-item CSS class settings chosen from CssClassList, and
 * rejects equal input and output data names.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.ListField;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Form.ComponentData.Composite.ListControls
{
    public class CompositeListBox : BaseCompositeListControl<object>
    {
        OutputSelectionType outputType;
        string containerCssClass;
        string itemCssClass;
        string selectedItemCssClass;

        public CompositeListBox()
        {
            this.ComponentName = "ListBox";
        }

        public override OutputSelectionType GetOutputType()
        {
            return this.OutputType;
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Output Type", "Output Data")]
        public OutputSelectionType OutputType
        {
            get { return this.outputType; }
            set { this.outputType = value; this.OnPropertyChanged("OutputType"); }
        }

        [PropertyHidden]
        [ClientOption]
        public bool IsMultiSelect
        {
            // True only for MultipleSelect; every other output type is reported to the client as
            // not multi-select.
            get { return this.OutputType == OutputSelectionType.MultipleSelect; }
        }

        // used to declare data scenario
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Starts from the base scenarios; without a Type or a non-blank DataName nothing
                // is added.
                List<OutcomeScenarioData> l = new List<OutcomeScenarioData>(base.OutcomeScenarios);
                if (this.Type == null || string.IsNullOrWhiteSpace(this.DataName))
                {
                    return l.ToArray();
                }
                // Required and optional output paths are merged into a set, with null lists
                // counting as empty, so a path listed in both yields one scenario. Example:
                // required {"Done"} and optional {"Done","Cancel"} give two scenarios, each
                // describing DataName with Type.
                var complexTypes = new HashSet<string> (this.RequiredOnOutputs??new string[0]);
                complexTypes.UnionWith(this.OptionalOnOutputs ?? new string[0]);
                l.AddRange(complexTypes.Select(path => new OutcomeScenarioData(path, new DataDescription(this.Type, DataName, true, true, false))).ToArray());
                return l.ToArray();
            }
        }

        public override Dictionary<string, object> ProduceData(string outcomePath)
        {
            // Works on a copy, so the base dictionary is left unchanged; Dictionary.Add throws if
            // the base data already holds the DataName key.
            Dictionary<string, object> dict = new Dictionary<string, object>(base.ProduceData(outcomePath));
            if (!string.IsNullOrEmpty(this.DataName))
            { // always produced as an array
                dict.Add(this.DataName, this.GetItemsSource());
            }
            return dict;
        }

        [PropertyHidden]
        public override IDictionary<string, object> ServerData
        {
            get
            {
                // Adds directly to whatever dictionary base.ServerData returns; the same key
                // cannot be added twice.
                IDictionary<string, object> dict = base.ServerData;
                if (!string.IsNullOrEmpty(this.DataName))
                {
                    dict.Add(this.DataName, this.GetItemsSource());
                }
                return dict;
            }
            set { base.ServerData = value; }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            var list = new List<ValidationIssue>(base.GetValidationIssues());
            if (this.SelectedItemDataName == this.InputDataName)
            {
                list.Add(new ValidationIssue(this, "'List Items Data Name' and 'Selected Item(s) Data Name' cannot be same", "", BreakLevel.Fatal, nameof(this.SelectedItemDataName)));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Collects Item3 of each non-null ItemsSource entry and returns those values as an array
        /// whose element type is that of the first value, or null when there are none. Example:
        /// boxed ints 1, 2 and 3 become an int[3]; a later value of another type makes Array.Copy
        /// throw.
        /// </summary>
        private Array GetItemsSource()
        {
            object[] values = null;
            if (this.data.ItemsSource != null && this.data.ItemsSource.Count() > 0)
            {
                values = (from s in this.data.ItemsSource.ToArray() ?? new Tuple<string, string, object>[0]
                          where s != null
                          select s.Item3).ToArray();
            }
            if (values != null && values.Length > 0)
            {
                Array nArray = Array.CreateInstance(values[0].GetType(), values.Length);
                Array.Copy(values, nArray, values.Length);
                return nArray;
            }
            return null;
        }

        /// <summary>
        /// Hidden from the grid; the container, item and selected-item classes below are set
        /// separately.
        /// </summary>
        [PropertyHidden]
        public override string ControlCssClass
        {
            get => base.ControlCssClass;
            set => base.ControlCssClass = value;
        }

        /// <summary>
        /// Each CSS class property offers values from CssClassList in a dropdown, stores the choice
        /// and raises a change notification.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Container Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ContainerCssClass
        {
            get
            {
                return this.containerCssClass;
            }
            set
            {
                this.containerCssClass = value;
                this.OnPropertyChanged(nameof(this.ContainerCssClass));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Item Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ItemCssClass
        {
            get
            {
                return this.itemCssClass;
            }
            set
            {
                this.itemCssClass = value;
                this.OnPropertyChanged(nameof(this.ItemCssClass));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "Selected Item Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string SelectedItemCssClass
        {
            get
            {
                return this.selectedItemCssClass;
            }
            set
            {
                this.selectedItemCssClass = value;
                this.OnPropertyChanged(nameof(this.SelectedItemCssClass));
            }
        }
    }
}
