/*
 * Configures an auto-complete text field whose items come either from a static list set at design
 * time or from a data entry named by DataName, and whose selected item uses its own data name. At
 * runtime, ConsumeData fills the private itemsSource and selectedItem fields from flow data. The
 * ServerData and ClientData setters and SetServerStateData refresh the same two fields from client
 * posts and saved state. ProduceData and the ServerData and ClientData getters read those fields
 * back out. InputData and OutcomeScenarios describe the data names to flow mapping. Design-time
 * checks cover only the list data name, and the runtime check requires a selection when an output
 * demands it.
 */
using System;
using Welnotec.Components;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System.Linq;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.TextField
{
    /// <summary>
    /// The inherited StaticInput and DefaultValue are hidden from the editor; the item list and the
    /// selection are kept in this class's own fields instead.
    /// </summary>
    [Writable]
    [ClientOptionProvider]
    public class AutoCompleteLookAndFeelProvider : BaseTextFieldLookAndFeelProvider<string[]>
    {
        public const string NAME = "Auto Complete";
        private bool staticListItems;
        private string[] listItems;
        private bool staticDefaultItem;
        /// <summary>
        /// Raw stored default; the SelectedDefaultItem getter returns it only when it passes the
        /// checks in GetDefaultSelectedItem, so the stored and reported values can differ.
        /// </summary>
        private string selectedDefaultItem;
        private string selectedItemDataName;
        /// <summary>
        /// Runtime item list sent to the client under OwningComponentId; data-based fills turn a
        /// missing or non-array value into an empty array.
        /// </summary>
        private string[] itemsSource;
        /// <summary>
        /// Runtime selection, produced under SelectedItemDataName and sent to the client under
        /// SelectedItemDataNameKey.
        /// </summary>
        private string selectedItem;
        /// <summary>
        /// Only the ServerData setter sets these two flags, and SetServerDataAndGetEvents reads
        /// them to decide which events to raise.
        /// </summary>
        private bool itemSourceChanged;
        private bool selectedItemsChanged;

        public AutoCompleteLookAndFeelProvider() { }
        public AutoCompleteLookAndFeelProvider(string owningComponentId) : base(owningComponentId) { }

        /// <summary>
        /// Whether value input will be static to the component
        /// </summary>
        [PropertyHidden]
        public override bool StaticInput
        {
            get => base.StaticInput;
            set => base.StaticInput = value;
        }

        /// <summary>
        /// Like StaticInput above, this is overridden only so the attribute can hide it, and the
        /// value is still stored by the base class.
        /// </summary>
        [PropertyHidden]
        public override string[] DefaultValue
        {
            get => base.DefaultValue;
            set => base.DefaultValue = value;
        }

        /// <summary>
        /// Is the list of items static or dynamic?
        /// </summary>
        [PropertyClassification(11, "Static List Items", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        [WritableValue]
        [ClientOption]
        public bool StaticListItems
        {
            get
            {
                return staticListItems;
            }
            set
            {
                // ListItems, StaticDefaultItem and SelectedDefaultItem are shown or hidden by this
                // value, and ConsumeData uses it to choose between ListItems and data as the item
                // source.
                staticListItems = value;
                OnPropertyChanged(nameof(StaticListItems));
            }
        }

        /// <summary>
        /// Items for displaying in the dropdown of the control
        /// </summary>
        [WritableValue]
        [PropertyClassification(12, "List Items", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        [PropertyHiddenByValue("StaticListItems", true)]
        [ClientOption]
        public string[] ListItems
        {
            get
            {
                return listItems;
            }
            set
            {
                listItems = value;
                OnPropertyChanged(nameof(ListItems));
                // SelectedDefaultItem is also notified because its getter checks that the stored
                // default is still in this list; removing that item makes the getter return an
                // empty string.
                OnPropertyChanged(nameof(SelectedDefaultItem));
            }
        }

        /// <summary>
        /// Name of the data that holds the list items
        /// </summary>
        [WritableValue]
        [PropertyClassification(13, "List Items Data Name", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        [PropertyHiddenByValue("StaticListItems", true, true)]
        [FormDataPickerEditor(false)]
        [ClientOption]
        public override string DataName
        {
            // The base DataName serves as the name of the data entry holding the item list; it is
            // read in ConsumeData and the ServerData setter, and declared as an input when the
            // list is not static.
            get => base.DataName;
            set => base.DataName = value;
        }

        [PropertyClassification(14, "Static Default Item", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        [WritableValue]
        [PropertyHiddenByValue("StaticListItems", true)]
        [ClientOption]
        public bool StaticDefaultItem
        {
            get
            {
                return staticDefaultItem;
            }
            set
            {
                // A fixed default only takes effect when StaticListItems is also true. Otherwise
                // the selection is read from the entry named by SelectedItemDataName.
                staticDefaultItem = value;
                OnPropertyChanged(nameof(StaticDefaultItem));
            }
        }

        [PropertyClassification(15, "Default Item", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        [WritableValue]
        [PropertyHiddenByValue("StaticDefaultItem", true)]
        [PropertyHiddenByValue("StaticListItems", true)]
        [SelectStringEditor(nameof(ListItems), SelectStringEditorType.DropdownList, true)]
        [ClientOption]
        public string SelectedDefaultItem
        {
            get
            {
                // The filtered value is returned rather than the field, so the editor shows an
                // empty string whenever the stored default is not usable.
                return GetDefaultSelectedItem();
            }
            set
            {
                selectedDefaultItem = value;
                OnPropertyChanged(nameof(SelectedDefaultItem));
            }
        }

        [WritableValue]
        [PropertyClassification(16, "Default Item Data Name", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        [PropertyHiddenByValue("StaticDefaultItem", true, true)]
        [FormDataPickerEditor(false)]
        [ClientOption]
        public string SelectedItemDataName
        {
            get
            {
                // With no explicit name, the name is derived from DataName; for example, "cities"
                // gives "selected cities". Because the result is never empty, callers that test it
                // for emptiness always find a name.
                if (string.IsNullOrEmpty(selectedItemDataName))
                    return "selected " + DataName;

                return selectedItemDataName;
            }
            set
            {
                selectedItemDataName = value;
                OnPropertyChanged(nameof(SelectedItemDataName));
            }
        }

        /// <summary>
        /// When the list is not static and the DataName entry is absent, itemsSource keeps its
        /// previous value; likewise, a missing selection entry leaves selectedItem unchanged.
        /// </summary>
        public override void ConsumeData(IDictionary<string, object> data)
        {
            if(StaticListItems)
            {
                itemsSource = ListItems;
            }
            else if(data != null && !string.IsNullOrEmpty(DataName) && data.ContainsKey(DataName))
            {
                // A present entry that is null or not a string array yields an empty list rather
                // than null.
                itemsSource = data[DataName] as string[] ?? new string[0];
            }

            if (StaticDefaultItem && StaticListItems)
            {
                selectedItem = GetDefaultSelectedItem();
            }
            else if (!string.IsNullOrEmpty(SelectedItemDataName) && data != null && data.ContainsKey(SelectedItemDataName))
            {
                // A value that is not a string gives a null selection.
                selectedItem = data[SelectedItemDataName] as string;
            }
        }

        /// <summary>
        /// The default counts only when both static flags are set and ListItems contains it; for
        /// example, ListItems {"A","B"} with a stored default "C" gives an empty string, as does a
        /// null ListItems.
        /// </summary>
        private string GetDefaultSelectedItem()
        {
            if(StaticDefaultItem && StaticListItems && (this.ListItems?.Contains(this.selectedDefaultItem) == true))
            {
                return selectedDefaultItem;
            }

            return string.Empty;
        }

        /// <summary>
        /// Defines the data inputs
        /// </summary>
        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> returnValue = new List<DataDescription>();
                // This is typeof(string), so the list input is declared with the element type
                // rather than string[].
                Type arrayType = typeof(string[]).GetElementType();

                if (!this.StaticListItems && !string.IsNullOrEmpty(DataName))
                {
                    returnValue.Add(new DataDescription(arrayType, DataName, true, false, true));
                }

                // SelectedItemDataName falls back to a derived name, so the name check passes
                // whenever the other two conditions hold.
                if (StaticDefaultItem == false && OutputOnly == false && string.IsNullOrEmpty(SelectedItemDataName) == false)
                {
                    returnValue.Add(new DataDescription(typeof(string), SelectedItemDataName, false, false, true));
                }

                return returnValue.ToArray();
            }
        }

        /// <summary>
        /// Defines how outputs set the data for the owner
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // One scenario is built for each path in RequiredOnOutputs and OptionalOnOutputs,
                // each carrying the selection as a string under SelectedItemDataName. The fourth
                // DataDescription argument is true only for paths absent from RequiredOnOutputs;
                // for example, required {"Submit"} and optional {"Save"} give false for Submit and
                // true for Save. A path listed in both arrays yields two scenarios.
                string selectedDataName = SelectedItemDataName;
                List<string> outputNames = new List<string>();

                if (RequiredOnOutputs != null && RequiredOnOutputs.Length > 0)
                    outputNames.AddRange(RequiredOnOutputs);

                if (OptionalOnOutputs != null && OptionalOnOutputs.Length > 0)
                    outputNames.AddRange(OptionalOnOutputs);

                string[] existingOutPorts = outputNames.ToArray();

                // Having no output paths means no scenarios at all.
                if (string.IsNullOrEmpty(selectedDataName) || existingOutPorts.Length == 0)
                {
                    return new OutcomeScenarioData[0];
                }

                return existingOutPorts
                    .Select(path => new OutcomeScenarioData(path, new DataDescription[] { new DataDescription(typeof(string), selectedDataName, false, Array.Exists(RequiredOnOutputs ?? new string[0], element => element == path) == false, false) }))
                    .ToArray();
            }
        }

        /// <summary>
        /// Gets the design time validation issues those are being provided with the current configuration
        /// </summary>
        /// <returns>An array of validation issues from the configurations</returns>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>();
            // A static list raises no design issue. Each failed rule adds its own fatal issue
            // against DataName, so one name can collect several issues.
            if (!StaticListItems)
            {
                if (string.IsNullOrEmpty(DataName))
                    result.Add(new ValidationIssue(DataName, "List Items Data Name cannot be empty", null, BreakLevel.Fatal, nameof(DataName)));
                if (!string.IsNullOrEmpty(DataName) && DataName.Contains(@"\"))
                    result.Add(new ValidationIssue(DataName, @"List Items Data Name should not contain '\'", null, BreakLevel.Fatal, nameof(DataName)));
                if (DataName != null && DataName.Equals("Title"))// this is because the title has a special meaning
                    result.Add(new ValidationIssue(DataName, "List Items Data Name should not be Title, because this can conflict with the form title itself.", null, BreakLevel.Fatal, nameof(DataName)));
            }
            return result.ToArray();
        }

        /// <summary>
        /// A custom RequiredMessage is translated and used only when overridden and non-empty, with
        /// no format parameters. Otherwise the format "'{0}' must be specified" is returned with
        /// SelectedItemDataName as its one parameter.
        /// </summary>
        private string GetErrorMessage(out string[] reasonParams)
        {
            reasonParams = new string[0];
            string error;
            if (OverrideRequiredMessage && !string.IsNullOrEmpty(RequiredMessage))
            {
                error = TranslationServiceHelper.GetMyTranslatedText(RequiredMessage, false);
            }
            else
            {
                reasonParams = new string[] { SelectedItemDataName };
                error = "'{0}' must be specified";
            }

            return error;
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>();

            // A null or empty selection is reported only when at least one output requires the
            // component.
            if (string.IsNullOrEmpty(selectedItem) && !ArrayUtilities.IsEmpty(RequiredOnOutputs))
            {
                string[] reasonParams;
                result.Add(new ValidationIssue(this, GetErrorMessage(out reasonParams), reasonParams));
            }

            return result.ToArray();
        }
        #region Inherited from IDecisionsControlServerDataConsumer

        [PropertyHidden]
        [ClientOption]
        public virtual string SelectedItemDataNameKey
        {
            // Prefixing the owning component id gives each instance its own key for the selection
            // pair; for example, id "ac1" gives "__selectedac1".
            get { return "__selected" + OwningComponentId; }
        }

        /// <summary>
        /// Returns a serializable dictionary that is consistent with ClientData that is going to the client
        /// </summary>
        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            get
            {
                Dictionary<string, object> retVal = new Dictionary<string, object>();

                // Only the selection is returned; the item list is not part of this dictionary.
                if (!string.IsNullOrEmpty(SelectedItemDataName))
                    retVal.Add(SelectedItemDataName, selectedItem);
                return retVal;
            }
            set
            {
                // Each entry is applied only if present, and its presence sets the matching
                // changed flag even when the value is unchanged. A null dictionary is ignored.
                if (value != null)
                {
                    if (!string.IsNullOrEmpty(DataName) && value.ContainsKey(DataName))
                    {
                        itemsSource = value[DataName] as string[] ?? new string[0];
                        itemSourceChanged = true;
                    }
                    if (!string.IsNullOrEmpty(SelectedItemDataName) && value.ContainsKey(SelectedItemDataName))
                    {
                        selectedItem = value[SelectedItemDataName] as string;
                        selectedItemsChanged = true;
                    }
                }
            }
        }
        #endregion

        #region ClientData
        /// <summary>
        /// Holds the default and current value for the component.
        /// </summary>
        [PropertyHidden]
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ClientData
        {
            get
            {
                // The item list is sent under OwningComponentId, with an empty array in place of
                // null, and the selection under SelectedItemDataNameKey. SetServerStateData reads
                // these same two keys, so the output of GetServerStateData can be fed back into
                // it.
                return new[] { 
                    new TorveNor.ServiceLayer.Services.ContextData.DataPair(OwningComponentId, (itemsSource ?? new string[0])),
                    new TorveNor.ServiceLayer.Services.ContextData.DataPair(SelectedItemDataNameKey, selectedItem) };
            }
            set
            {
                // Only the selection pair is read back; a list pair from the client is ignored,
                // and a missing selection pair leaves selectedItem unchanged.
                if (value != null)
                {
                    TorveNor.ServiceLayer.Services.ContextData.DataPair selected = value.FirstOrDefault(t => t.Name == SelectedItemDataNameKey);
                    if (selected != null)
                    {
                        this.selectedItem = selected.OutputValue as string;
                    }
                }
            }
        }
        #endregion


        #region Inherited from IDecisionsControlServerDataProvider

        /// <summary>
        /// This function is called when this control posts back its state
        /// </summary>
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] GetServerStateData()
        {
            return ClientData;
        }

        /// <summary>
        /// This function is called when this control posts back its state
        /// </summary>
        public override void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            // This path does not set the changed flags, so restoring state produces no events from
            // SetServerDataAndGetEvents.
            if (serverStateData.ContainsKey(OwningComponentId))
            {
                itemsSource = serverStateData[OwningComponentId] as string[] ?? new string[0];
            }

            if (serverStateData.ContainsKey(SelectedItemDataNameKey))
            {
                this.selectedItem = serverStateData[SelectedItemDataNameKey] as string;
            }
        }

        /// <summary>
        /// Function is called when the control is being set with some data dictionary
        /// </summary>
        public override bool SetServerData(IDictionary<string, object> serverData)
        {
            // The ServerData setter records the changed flags that SetServerDataAndGetEvents
            // relies on; the result is always true.
            this.ServerData = serverData;
            return true;
        }

        /// <summary>
        /// Function is called when the control needs to access the latest data dictionary
        /// </summary>
        public override IDictionary<string, object> GetServerData()
        {
            return ServerData;
        }

        /// <summary>
        /// Function is called when the control needs to access the latest data dictionary
        /// </summary>
        public override IDecisionsControlServerEvent[] SetServerDataAndGetEvents(IDictionary<string, object> serverData)
        {
            // SetServerData must run first so the flags reflect this dictionary. A changed list
            // adds one data-changed event with the DataName and list pair. A changed selection
            // adds a selection-changed event followed by a data-changed event carrying that same
            // list pair.
            this.SetServerData(serverData);

            List<IDecisionsControlServerEvent> events = new List<IDecisionsControlServerEvent>();
            if(itemSourceChanged)
            {
                events.Add(new DataChangedServerEvent(new TorveNor.ServiceLayer.Services.ContextData.DataPair[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(DataName, itemsSource) }));
            }
            if(selectedItemsChanged)
            {
                events.Add(new SelectionChangedServerEvent());
                events.Add(new DataChangedServerEvent(new TorveNor.ServiceLayer.Services.ContextData.DataPair[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(DataName, itemsSource) }));
            }
            return events.ToArray();
        }

        public NewFormDataEvent Sync(FormDataDictionary data)
        {
            // The reply carries ClientData as it stands after the dictionary has been applied.
            ServerData = data;

            return new NewFormDataEvent() { Data = ClientData };
        }

        /// <summary>
        /// Produce output data for associated outputs
        /// </summary>
        /// <returns>Output data to use for outcomes</returns>
        public override Dictionary<string, object> ProduceData()
        {
            // Only a non-empty selection is output; otherwise the dictionary stays empty.
            Dictionary<string, object> data = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(selectedItem) && !string.IsNullOrEmpty(SelectedItemDataName))
            {
                // The key is the property, so with no explicit name set the fallback name
                // checked above is used.
                data.Add(SelectedItemDataName, selectedItem);
            }

            return data;
        }
        #endregion

        /// <summary>
        /// Lists only the selection key, the same key the ClientData setter reads back.
        /// </summary>
        [PropertyHidden]
        [ClientOption]
        public override string[] ServerDataKeys => new string[] { this.SelectedItemDataNameKey };
    }
}
