/*
 * Describes a selectable list form component whose selection is single or multiple, as set by
 * OutputType. IsMultiSelect and GetOutputType both read that one setting. OutcomeScenarios extends
 * the base scenarios with one entry per distinct required or optional outcome path, carrying the
 * selection under DataName with the component's Type. Read also accepts the older key
 * SelectedItemsDataName, and an obsolete property of that name forwards to SelectedItemDataName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using TorveNor.Design.ConfigurationStorage;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.DataManipulation;
using NorbeTix.UI.Utilities;
using TorveNor.Utilities;
using Newtonsoft.Json;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.Service.Metadata;

namespace Welnotec.Components
{
    /// <summary>
    /// An input form list control that allows user selection. Can be single or multiple selection.
    /// </summary>
	public sealed class SilverList : ListBase<object>
    {
        /// <summary>
        /// New components start as single select.
        /// </summary>
        private OutputSelectionType outputType = OutputSelectionType.SingleSelect;
        private NorbeTix.UI.Utilities.LabelAttributes labelAttributes;
        private bool useFormFont = false;

        public override void Read(ReadStream stream)
        {
            // Runs after base.Read, so a value under the older key is applied last and overwrites
            // SelectedItemDataName.
            base.Read(stream);
            if (stream.ContainsValue("SelectedItemsDataName"))
            {
                SelectedItemDataName = stream.GetValue<string>("SelectedItemsDataName");
            }
        }


        #region PropertyAccess

        /// <summary>
        /// Read only property.  This property was to get the UI to continue working as it did before Form Developer.  Do not use this property in code.  It will be removed soon.
        /// </summary>
        [PropertyHidden]
        [Obsolete("Please use ListBase<T>.SelectedItemDataName instead.")]
        public string SelectedItemsDataName
        {
            // Pure alias: both accessors forward to SelectedItemDataName, so the two names cannot
            // hold different values.
            get { return SelectedItemDataName; }
            set { this.SelectedItemDataName = value; }
        }
        #endregion

        #region Properties

        /// <summary>
        /// The type of the Output - we can choose a single item or multiple items
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Output Type", new string[] { "Output Data" })]
        public OutputSelectionType OutputType
        {
            get
            {
                return outputType;
            }
            set
            {
                outputType = value;
                OnPropertyChanged("OutputType");
            }
        }

        [PropertyHidden]
        [ClientOption]
        public bool IsMultiSelect
        {

            get
            {
                // Derived with no setter: true only for MultipleSelect.
                return this.OutputType == OutputSelectionType.MultipleSelect;
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                return GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }
            set
            {
                var changes = this.ChangeProperty(ref this.useFormFont, value, nameof(UseFormFont), nameof(LabelAttributes));
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {

            get
            {
                // Starts from a copy of the base scenarios so the base result is kept and
                // extended.
                List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData>(base.OutcomeScenarios);
                // With no Type or a blank DataName, only the base scenarios are returned.
                if (this.Type == null || string.IsNullOrWhiteSpace(DataName))
                    return outcomes.ToArray();
                // The HashSet merges the two lists, so a path listed in both gets one entry.
                // Example: required [A] and optional [A,B] add entries for A and B, each once, on
                // top of the base ones.
                HashSet<string> paths = new HashSet<string>((this.RequiredOnOutputs ?? new string[0]).Concat(this.OptionalOnOutputs ?? new string[0]));
                outcomes.AddRange(paths.Select(path =>
                    new OutcomeScenarioData(path, new DataDescription(this.Type, DataName, true, true, false)))
                    .ToArray());
                return outcomes.ToArray();
            }
        }
        #endregion

        public override OutputSelectionType GetOutputType()
        {
            // Returns the stored OutputType, the same setting IsMultiSelect reads.
            return this.OutputType;
        }
    }
}
