/*
 * A designer-configured list component that keeps two kinds of state: properties set at design
 * time, and at run time the current items and selection. The items come from a bound data name or
 * from typed static strings. Design-time setters keep related options consistent and raise change
 * notifications for the properties that depend on them. At run time each source object becomes an
 * item with a fresh key; the client works with keys, while the server side works with source
 * objects. The selection goes out under SelectedItemDataName, either as server data or on the
 * outcome paths listed as Required or Optional.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;

namespace Welnotec.Components
{
    /// <summary>
    /// Subclasses decide single or multi select by overriding GetOutputType, and can fill in the
    /// item and selection hooks that are empty here.
    /// </summary>
    [Writable]
    public abstract class ListBase<T> : ContentBase<T>, ISilverFormEventsProvider, IFormComponent, IRuntimeValidationRulesProvider, ISilverFormValidationSettingSource
    {
        bool staticListItems = false;

        [WritableValue]
        [PropertyClassification(2, "Static List Items", new string[] { "Input Data" })]
        [PropertyHiddenByValue("HideStaticListItems", true)]
        public virtual bool StaticListItems
        {
            get { return this.staticListItems; }
            set
            {
                // The backing field is set before the branches below, so StaticDefaultItem's
                // getter already sees the new mode when it is cleared.
                this.staticListItems = value;

                if (!this.staticListItems)
                {
                    // Leaving static mode drops the typed items; the Items setter stores null as
                    // an empty array.
                    this.Items = null;
                    this.StaticDefaultItem = false;
                }
                else
                {
                    // Static items are plain strings, so the item type is forced to string; that
                    // also makes ShowDisplayMember false.
                    this.Type = new QuameVex(typeof(string));
                }

                this.OnPropertyChanged("StaticListItems");
                this.OnPropertyChanged("ShowSelectedItem");
                this.OnPropertyChanged("InputData");
                this.OnPropertyChanged("Type");
            }
        }

        DecisionsType type = null;

        [WritableValue]
        [PropertyClassification(0, "Type", new string[] { "Input Data" })]
        [PropertyHiddenByValue("StaticListItems", true)]
        [DecisionsTypePickerEditor]
        public virtual DecisionsType Type { get { return this.type; } set { this.type = value; this.OnPropertyChanged("Type"); this.OnPropertyChanged("InputData"); this.OnPropertyChanged("OutcomeScenarios"); this.OnPropertyChanged("ShowDisplayMember"); this.OnPropertyChanged("DisplayField"); } }

        bool outputOnly = false;

        [WritableValue]
        [PropertyClassification(1, "Output only", new string[] { "Output Data" })]
        public virtual bool OutputOnly
        {
            get { return outputOnly; }
            set
            {
                // OutputOnly and StaticDefaultItem set each other. The first branch runs only when
                // ChangeProperty reports a change; the else branch is checked whenever the first
                // condition fails, even if nothing changed. The pair settles once a setter finds
                // its value already in place.
                if (ChangeProperty(ref this.outputOnly, value, "OutputOnly", "InputData") &&
                    !value && StaticListItems)
                    StaticDefaultItem = false;
                else if (value && StaticListItems)
                    StaticDefaultItem = true;
            }
        }

        string displayField = null;

        [WritableValue]
        [PropertyClassification(1, "Display Field", new string[] { "Input Data" })]
        [PropertyHiddenByValue("ShowDisplayMember", false)]
        [PropertyHiddenByValue("StaticListItems", true)]
        [SelectStringEditor("Fields")]
        public virtual string DisplayField
        {
            // Reads as empty unless the list is bound and its type has members, so a field picked
            // earlier is ignored after switching to static items or to a simple type.
            get { return ShowDisplayMember && !StaticListItems ? this.displayField : string.Empty; }
            set
            {
                ChangeProperty(ref this.displayField, value, "DisplayField");
            }
        }

        string[] fields;

        [WritableValue]
        [PropertyHidden]
        public string[] Fields
        {
            get
            {
                return fields;
            }
            set
            {
                // A non-empty field list hides the static-items option through
                // HideStaticListItems, so the property names it is notified for.
                ChangeProperty(ref this.fields, value, "Fields", "DisplayField", "HideStaticListItems");
            }
        }

        string inputDataName = null;

        [WritableValue]
        [PropertyClassification(0, "List Items Data Name", new string[] { "Input Data" })]
        [PropertyHiddenByValue("StaticListItems", true)]
        [FormDataPickerEditor]
        public virtual string InputDataName
        {
            get { return inputDataName; }
            set
            {
                ChangeProperty(ref this.inputDataName, value, "InputDataName", "InputData");
            }
        }

        [PropertyHidden]
        public override string DataName
        {
            // The base class's data name is the items data name; SetQuickEditValue and InputData
            // go through this alias.
            get { return InputDataName; }
            set { InputDataName = value; }
        }

        bool staticDefaultItem = false;

        [WritableValue]
        [PropertyClassification(4, "Static Default Item(s)", new string[] { "Input Data" })]
        [PropertyHiddenByValue("StaticListItems", true, false)]
        public virtual bool StaticDefaultItem
        {
            // Reads false outside static mode, whatever the stored flag holds.
            get { return StaticListItems && this.staticDefaultItem; }
            set
            {
                // Turning on a static default selection forces OutputOnly on. Turning it off in
                // static mode clears OutputOnly, because the else branch also runs when the value
                // did not change.
                if (ChangeProperty(ref this.staticDefaultItem, value, "StaticDefaultItem", "ShowSelectedItem", "InputData") && value)
                    OutputOnly = true;
                else if (!value && StaticListItems)
                    OutputOnly = false;
            }
        }

        string[] items;

        [WritableValue]
        [PropertyClassification(3, "List Items", new string[] { "Input Data" })]
        [PropertyHiddenByValue("StaticListItems", true, false)]
        public virtual string[] Items
        {
            get
            {
                // Never returns null, so callers can read Length directly.
                return items ?? new string[0];
            }
            set
            {
                // Each entry is trimmed and null entries become empty strings; for example {" a ",
                // null} is stored as {"a", ""}.
                ChangeProperty(
                    ref this.items,
                    (value ?? new string[0])
                        .Select(x => (x ?? string.Empty).Trim())
                        .ToArray(),
                    "Items");
            }
        }

        [PropertyHidden]
        public bool ShowSelectedItem { get { return StaticDefaultItem && StaticListItems; } }

        string selectedItem = null;

        [WritableValue]
        [PropertyClassification(5, "Default Item", new string[] { "Input Data" })]
        [PropertyHiddenByValue("IsSingleSelect", true, false)]
        [PropertyHiddenByValue("StaticDefaultItem", true, false)]
        [SelectStringEditor("Items")]
        public virtual string SelectedItem
        {
            // SelectedItem and SelectedItems store and return empty values instead of null, so a
            // default selection never holds a null string or array.
            get { return (this.selectedItem ?? string.Empty); }
            set
            {
                ChangeProperty(ref this.selectedItem, (value ?? string.Empty), "SelectedItem");
            }
        }

        [PropertyHidden]
        public bool IsSingleSelect
        {
            get
            {
                // Single select unless a subclass overrides GetOutputType; this picks which
                // default-item editor is shown and whether the selection is a list.
                return GetOutputType() == OutputSelectionType.SingleSelect;
            }
        }

        string[] selectedItems = null;

        [WritableValue]
        [PropertyClassification(5, "Default Item", new string[] { "Input Data" })]
        [PropertyHiddenByValue("IsSingleSelect", true)]
        [PropertyHiddenByValue("StaticDefaultItem", true, false)]
        [StringList("Items")]
        public virtual string[] SelectedItems
        {
            get
            {
                return (selectedItems ?? new string[0]);
            }
            set
            {
                ChangeProperty(ref this.selectedItems, (value ?? new string[0]), "SelectedItems");
            }
        }

        [PropertyHidden]
        public bool HideStaticListItems { get { return Fields != null && Fields.Length != 0; } }

        [PropertyHidden]
        public virtual bool ShowDisplayMember
        {
            get
            {
                // Static lists hold strings, which have no members to display.
                if (StaticListItems) return false;
                var nativeType = Type as QuameVex;
                // Only a type description with both names filled is resolved; any other type,
                // including a non-QuameVex one, counts as having members.
                if (nativeType != null)
                    if (!String.IsNullOrEmpty(nativeType.SilverlightAssemblyQualifiedName) && !String.IsNullOrEmpty(nativeType.FullName))
                    {
                        try
                        {
                            var nType = nativeType.ToNativeType();
                            // Null, value types and string have no display member, so no field
                            // picker is offered for them.
                            if (nType == null || nType.IsValueType || nType == typeof(string)) return false;
                        }
                        catch
                        {
                            // A type that fails to resolve still shows the field picker.
                            return true;
                        }
                    }
                return true;
            }
        }

        string selectedItemDataName = null;

        [ClientOption]
        [EmptyStringRule("You must fill in the data name.", BreakLevel.Fatal)]
        [PropertyClassification(1, "Selected Item(s) Data Name", new string[] { "Output Data" })]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public virtual string SelectedItemDataName
        {
            get
            {
                // Falls back to a name derived from the items data name; for DataName "Orders"
                // this gives "selected Orders".
                if (String.IsNullOrEmpty(this.selectedItemDataName)) return "selected " + this.DataName;
                return (this.selectedItemDataName);
            }
            // Changing the name alters the declared input and every outcome scenario, hence the
            // extra notifications.
            set { ChangeProperty(ref this.selectedItemDataName, value, "SelectedItemDataName", "InputData", "OutcomeScenarios"); }
        }

        bool outPutSelectedMemberOnly = false;

        [WritableValue]
        [PropertyHiddenByValue("ShowDisplayMember", false)]
        [PropertyClassification(1, "Output Member Only", new string[] { "Output Data" })]
        public virtual bool OutputSelectedMemberOnly
        {
            get { return outPutSelectedMemberOnly; }
            set
            {
                outPutSelectedMemberOnly = value;
                OnPropertyChanged("OutputSelectedMemberOnly");
            }
        }

        string[] paths;

        [PropertyHidden]
        public string[] Paths
        {
            get { return paths ?? new string[0]; }
            set
            {
                paths = value;
                OnPropertyChanged("Paths");
            }
        }

        string[] outcomePaths = null;

        [PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                FillOutcomePaths();
                return this.outcomePaths;
            }
            set { }
        }

        string[] requiredOnOutputs = null;

        [PropertyClassification(3, "Required Outcome Scenarios", new string[] { "Output Data" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public virtual string[] RequiredOnOutputs
        {
            get { return requiredOnOutputs; }
            set
            {
                // An equal array returns early, so re-setting the same list raises no events and
                // does not touch the optional list.
                if (ArrayUtilities.AreEqual(this.requiredOnOutputs, value)) return;
                this.requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");

                // A path may be Required or Optional, not both: paths now required are taken out
                // of the optional list. With optional {A, B} and required set to {A},
                // OptionalOnOutputs becomes {B}.
                List<string> newOptionalOnOutputs = new List<string>(optionalOnOutputs ?? new string[0]);
                if (newOptionalOnOutputs != null)
                    foreach (string outcome in requiredOnOutputs ?? new string[0])
                        if (newOptionalOnOutputs.Contains(outcome)) newOptionalOnOutputs.Remove(outcome);
                // OptionalOnOutputs is only reassigned when something was removed; its setter then
                // checks the reverse direction, finds nothing left to remove and stops.
                if ((optionalOnOutputs ?? new string[0]).Length != newOptionalOnOutputs.Count)
                    OptionalOnOutputs = newOptionalOnOutputs.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        string[] optionalOnOutputs = null;

        [PropertyClassification(4, "Optional Outcome Scenarios", new string[] { "Output Data" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public virtual string[] OptionalOnOutputs
        {
            get { return optionalOnOutputs; }
            set
            {
                if (ArrayUtilities.AreEqual(this.optionalOnOutputs, value)) return;
                this.optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");

                List<string> newRequiredOnOutputs = new List<string>(requiredOnOutputs ?? new string[0]);
                // Mirrors RequiredOnOutputs: paths now optional are taken out of the required
                // list, so the newer list wins a path claimed by both.
                if (newRequiredOnOutputs != null && optionalOnOutputs != null)
                    foreach (string outcome in optionalOnOutputs ?? new string[0])
                        if (newRequiredOnOutputs.Contains(outcome)) newRequiredOnOutputs.Remove(outcome);
                if ((requiredOnOutputs ?? new string[0]).Length != newRequiredOnOutputs.Count)
                    RequiredOnOutputs = newRequiredOnOutputs.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(5, "Not Used Outcome Scenarios", new string[] { "Output Data" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public virtual string[] NotUsedOnOutputs
        {
            get
            {
                // Everything in OutcomePaths that is neither Required nor Optional.
                string[] usedPaths = (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                // Assigning paths as not used removes each of them from both lists; the two lists
                // are only reassigned when they actually lost entries.
                List<string> newRequiredOnOutputs = new List<string>(requiredOnOutputs ?? new string[0]);
                List<string> newOptionalOnOutputs = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string outcome in value ?? new string[0])
                {
                    if (newRequiredOnOutputs.Contains(outcome)) newRequiredOnOutputs.Remove(outcome);
                    if (newOptionalOnOutputs.Contains(outcome)) newOptionalOnOutputs.Remove(outcome);
                }
                if ((requiredOnOutputs ?? new string[0]).Length != newRequiredOnOutputs.Count)
                    RequiredOnOutputs = newRequiredOnOutputs.ToArray();
                if ((optionalOnOutputs ?? new string[0]).Length != newOptionalOnOutputs.Count)
                    OptionalOnOutputs = newOptionalOnOutputs.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyHidden]
        public virtual bool SupportsValidationRules { get { return false; } }

        string[] validationRules = null;

        [WritableValue]
        [PropertyClassification(8, "Run Rules On Change", new string[] { "List Data" })]
        [PropertyHiddenByValue("FormHasRules", false)]
        [PropertyHiddenByValue("SupportsValidationRules", false)]
        [StringList("AllRules")]
        public string[] RunCustomRulesOnValueChange
        {
            // Reads empty unless a subclass turns on SupportsValidationRules; the stored value is
            // kept either way.
            get { return SupportsValidationRules ? this.validationRules : new string[0]; }
            set
            {
                this.validationRules = value;
                OnPropertyChanged("RunCustomRulesOnValueChange");
            }
        }

        [WritableValue]
        [PropertyClassification(9, "Control Validation Settings", "View", "Validations")]
        public virtual ControlValidationSetting FormValidationSetting { get; set; }

        public ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.ListBoxControl TypedContent = new ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.ListBoxControl();

        protected ListBase()
            : base()
        {
            // Each instance gets its own new GUID as InstanceId.
            InstanceId = Guid.NewGuid().ToString();
        }

        [WritableValue]
        [ClientOption]
        [SelectStringEditor("CssClassList")]
        [PropertyClassification(-5, "Item Css Class", new string[] { "View" })]
        public virtual string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        string cssClass = null;

        public virtual OutputSelectionType GetOutputType()
        {
            return OutputSelectionType.SingleSelect;
        }

        public virtual void SetItemsSource(Tuple<string, object>[] source)
        {
        }

        public virtual void SetSelectedItems(Tuple<string, object>[] items)
        {
        }


        public virtual void ConsumeData(System.Collections.Generic.IDictionary<string, object> data)
        {
        }

        /// <summary>
        /// Takes the text typed in the designer's quick edit as the data name of the bound items,
        /// and names the component after it.
        /// </summary>
        public virtual void SetQuickEditValue(string value)
        {
            // Sets the items data name through the DataName alias; the component name combines the
            // typed text with QuickComponentName, e.g. "Orders" gives "Orders [" +
            // QuickComponentName + "]".
            this.DataName = value;
            this.ComponentName = value + " [" + this.QuickComponentName + "]";
        }

        public virtual bool CanGenerateLabel => true;

        public virtual string EditorWatermark => "Set Data Name";

        /// <summary>
        /// A bound list takes its items from DataName; every list can take its selection from
        /// SelectedItemDataName.
        /// </summary>
        [PropertyHidden]
        public virtual DataDescription[] InputData
        {
            get
            {
                // With no Type nothing is declared as input, whether the list is bound or static.
                List<DataDescription> inputs = new List<DataDescription>();
                if (Type == null)
                    return inputs.ToArray();
                // The items are declared only for a bound list with a data name.
                if (!StaticListItems && !string.IsNullOrEmpty(DataName))
                    inputs.Add(new DataDescription(Type, DataName, true, true, false));
                // The selection input gets the list type; its third argument follows whether more
                // than one item can be selected.
                if (!string.IsNullOrEmpty(SelectedItemDataName))
                    inputs.Add(new DataDescription(Type, SelectedItemDataName, !IsSingleSelect, true, false));
                return inputs.ToArray();
            }
        }

        /// <summary>
        /// The run-time items and selection. Each item is its key, its display text and its
        /// source object.
        /// </summary>
        protected ListData<string> data = new ListData<string>(null);

        /// <summary>
        /// Display texts of selected values that are not in the item list.
        /// </summary>
        protected List<string> outsideValues = new List<string>();

        /// <summary>
        /// Turns source objects into items: a new key for each, and the display field's value (or
        /// the object itself) as text.
        /// </summary>
        protected Tuple<string, string, object>[] EvaluateDataSource(IEnumerable source)
        {
            // Every call creates new GUID keys, so the same objects get different keys each time
            // the items are rebuilt. Keys stay valid only until the next SetItems.
            List<Tuple<string, string, object>> tuples = new List<Tuple<string, string, object>>();
            foreach (object sourceItem in source ?? new object[0])
            {
                // Without a display field the item text is the object's own string form, and a
                // null item shows as empty. Otherwise it is the value of that field on the object.
                string displayText = string.IsNullOrWhiteSpace(DisplayField) ? $"{sourceItem}" : $"{DataUtilities.GetValue(sourceItem, DisplayField, false, true)}";
                tuples.Add(new Tuple<string, string, object>(Guid.NewGuid().ToString(), displayText, sourceItem));
            }
            return tuples.ToArray();
        }

        /// <summary>
        /// Static list items are the items until run-time data replaces them.
        /// </summary>
        private void EnsureStaticItems()
        {
            // Runs only in static mode, only while no items are loaded and only if static items
            // exist. Once any items are set, later calls leave them and the selection alone.
            if (StaticListItems && data.ItemsSource.Count == 0 && Items.Length > 0)
            {
                data.SetItems(EvaluateDataSource(Items));
                // The default selection is matched by value against the string items: SelectedItem
                // for single select, SelectedItems otherwise.
                if (StaticDefaultItem)
                    data.SetSelected(IsSingleSelect ? new object[] { SelectedItem } : SelectedItems);
            }
        }

        /// <summary>
        /// Selects the items whose source objects are given; returns true when the selection
        /// changed.
        /// </summary>
        protected virtual bool SetSelected(IEnumerable selected)
        {
            return data.SetSelected(selected);
        }

        /// <summary>
        /// Runs after the client sent its selection, so subclasses can keep selected values that
        /// are not in the item list.
        /// </summary>
        protected virtual void UpdateExtenalValues()
        {
        }

        /// <summary>
        /// The selected source objects, or the display field's values with "Output Member Only",
        /// followed by the selected values outside the list. Single select gives the first one.
        /// </summary>
        protected object GetServerValue()
        {
            // Member-only output needs all three: a type with members, the option turned on and a
            // display field chosen.
            bool memberOnly = ShowDisplayMember && OutputSelectedMemberOnly && !string.IsNullOrEmpty(DisplayField);
            // Selected values come first in item order as data returns them, followed by the
            // outside values. For example, two selected items plus one outside value give three
            // entries.
            object[] selected = data.SelectedItems
                .Select(t => memberOnly ? DataUtilities.GetValue(t.Item3, DisplayField, false, true) : t.Item3)
                .Concat(outsideValues ?? new List<string>())
                .ToArray();
            // Single select yields the first value or null; multi select yields null rather than
            // an empty array when nothing is selected.
            if (IsSingleSelect)
                return selected.FirstOrDefault();
            return selected.Length > 0 ? selected : null;
        }

        /// <summary>
        /// The selection goes out only on paths marked Required or Optional.
        /// </summary>
        public virtual Dictionary<string, object> ProduceData(string outcomePath)
        {
            // Static items and their default selection are loaded before reading, so the value is
            // present even if nothing else has touched the data yet.
            EnsureStaticItems();
            Dictionary<string, object> result = new Dictionary<string, object>();
            // A path that is in neither list, or a blank selection data name, produces an empty
            // dictionary.
            if (!string.IsNullOrWhiteSpace(SelectedItemDataName)
                && ((RequiredOnOutputs ?? new string[0]).Contains(outcomePath) || (OptionalOnOutputs ?? new string[0]).Contains(outcomePath)))
            {
                result.Add(SelectedItemDataName, GetServerValue());
            }
            return result;
        }

        [PropertyHidden]
        public virtual IDictionary<string, object> ServerData
        {
            get
            {
                // Always returns one entry keyed by SelectedItemDataName, whose value may be null.
                EnsureStaticItems();
                return new Dictionary<string, object>() { { SelectedItemDataName, GetServerValue() } };
            }
            set
            {
                // Null input is ignored, and a dictionary without the expected keys leaves items
                // and selection unchanged.
                if (value == null)
                    return;
                // Incoming items replace the list only for a bound list; a static list keeps its
                // typed items.
                if (!string.IsNullOrEmpty(DataName) && value.ContainsKey(DataName) && !StaticListItems)
                {
                    // New items get new keys, so the selection is applied again by source object.
                    object[] previous = data.SelectedItems.Select(t => t.Item3).ToArray();
                    data.SetItems(EvaluateDataSource(value[DataName] as IEnumerable));
                    SetSelected(previous);
                }
                if (!string.IsNullOrEmpty(SelectedItemDataName) && value.ContainsKey(SelectedItemDataName))
                {
                    object selectedValue = value[SelectedItemDataName];
                    // A null value clears the selection. A single value is wrapped in an array,
                    // and so is a string, which would otherwise be enumerated character by
                    // character. Any other enumerable is used as the whole selection in
                    // multi-select mode.
                    if (selectedValue == null)
                        SetSelected(new object[0]);
                    else if (IsSingleSelect || !(selectedValue is IEnumerable) || selectedValue is string)
                        SetSelected(new object[] { selectedValue });
                    else
                        SetSelected(selectedValue as IEnumerable);
                }
            }
        }

        /// <summary>
        /// The client gets the items as key and text pairs and the keys of the selected items; it
        /// sends back the selected keys.
        /// </summary>
        [PropertyHidden]
        public virtual DataPair[] ClientData
        {
            get
            {
                EnsureStaticItems();
                // The first pair carries the items as key and text under ComponentId; the second
                // carries the selected keys under SelectedItemDataNameKey.
                return new DataPair[]
                {
                    new DataPair(ComponentId, data.ItemsSource.Select(t => new DataPair(t.Item1, t.Item2)).ToArray()),
                    new DataPair(SelectedItemDataNameKey, data.SelectedItems.Select(t => t.Item1).ToArray())
                };
            }
            set
            {
                if (value == null)
                    return;
                // Only the selected-keys pair is read; the client does not send items back.
                DataPair selectedKeys = value.FirstOrDefault(dp => dp.Name == SelectedItemDataNameKey);
                if (selectedKeys != null)
                {
                    // Keys are the ones issued by the last EvaluateDataSource call, so the client
                    // must send keys from the current item list.
                    data.SetSelectedByKey(((object[])selectedKeys.OutputValue)?.Cast<string>().ToArray());
                    UpdateExtenalValues();
                }
            }
        }

        public virtual TorveNor.ComponentData.FormTriggerType[] ProvidedEvents
        {
            get
            {
                // Selection change is the only event this list offers.
                return new[] { TorveNor.ComponentData.FormTriggerType.SelectionChanged };
            }
        }

        public override string[] GetDataNames()
        {
            // Adds the selection output name to whatever data names the base class reports.
            var dataNames = new List<string>(base.GetDataNames())
            {
                SelectedItemDataName
            };
            
            return dataNames.ToArray();
        }

        [PropertyHidden]
        [ClientOption]
        public string[] OutcomeDataNames
        {
            get
            {
                // One name per distinct data name across all outcome scenarios; here that is at
                // most SelectedItemDataName.
                var outputDataNames =
                    OutcomeScenarios.Select(s => s.OutputData.Select(d => d.Name)).ExpandLists().Distinct().ToArray();

                return outputDataNames;
            }
        }
        
        [PropertyHidden]
        public virtual OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // No scenario is offered without a type or without a selection data name.
                if (Type == null || string.IsNullOrWhiteSpace(SelectedItemDataName))
                    return new OutcomeScenarioData[0];

                // The set merges Required and Optional and drops any path listed twice.
                var allPaths = new HashSet<string>((this.RequiredOnOutputs ?? new string[0]).Concat(this.OptionalOnOutputs ?? new string[0]));
                
                var nType = Type;
                // With member-only output the scenario type becomes the chosen field's property
                // type, found by reflection on the stored field name. If no such property exists,
                // the list type is kept.
                if (ShowDisplayMember && OutputSelectedMemberOnly && Type != null)
                {
                    var prop = string.IsNullOrEmpty(displayField) ? null : Type.GetNativeType().GetProperty(displayField);
                    if (prop != null)
                    {
                        nType = new QuameVex(prop.PropertyType);
                    }
                }

                // Each path gets one output: the selection data. Its fourth argument is true for
                // paths that are not in RequiredOnOutputs.
                return allPaths
                    .Select(path =>
                                new OutcomeScenarioData(path,
                                                        new[]
                                                            {new DataDescription(nType, this.SelectedItemDataName, !IsSingleSelect, 
                                                                                 !(this.RequiredOnOutputs ?? new string[0]).Contains(path), false)}))
                    .ToArray();
            }
        }

        [PropertyHidden]
        [ClientOption]
        public virtual string SelectedItemDataNameKey
        {
            // The key is unique per component, so several lists on one form do not clash in client
            // data.
            get { return "__selected" + this.ComponentId; }
        }

        [PropertyHidden]
        [ClientOption]
        public virtual string SelectedExternalItemDataNameKey
        {
            get { return "__selectedExternal" + this.ComponentId; }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(102, "Override Required Message", "Common Properties")]
        public override bool OverrideRequiredMessage
        {
            get
            {
                return overrideRequiredMessage;
            }
            set
            {
                overrideRequiredMessage = value;
                OnPropertyChanged("OverrideRequiredMessage");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(103, "Required Message", "Common Properties")]
        [PropertyHiddenByValue("OverrideRequiredMessage", true, false)]
        public override string RequiredMessage
        {
            get
            {
                return requiredMessage;
            }
            set
            {
                requiredMessage = value;
                OnPropertyChanged("RequiredMessage");
            }
        }

        [PropertyHidden]
        [ClientOption]
        public virtual string[] SyncableDataNames { get { return new[] { (SelectedItemDataName) }; } }

        bool overrideRequiredMessage = false;

        string requiredMessage = null;

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // The outcome lists and the type are read straight into fields, so no notifications
            // fire and no cross-list pruning happens while loading.
            this.requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            this.optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
            this.type = stream.GetValue<DecisionsType>("Type");

            // The name goes through its setter only when stored; otherwise the field stays empty
            // and the getter keeps deriving it from DataName.
            if (stream.ContainsValue("SelectedItemDataName"))
                this.SelectedItemDataName = stream.GetValue<string>("SelectedItemDataName");
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("RequiredOnOutputs", this.requiredOnOutputs);
            stream.Add("OptionalOnOutputs", this.optionalOnOutputs);
            stream.Add("Type", this.Type);
            // The getter is saved, so a name derived from DataName is written as an explicit
            // value. After the next load it no longer follows changes to DataName.
            stream.Add("SelectedItemDataName", this.SelectedItemDataName);
        }

        public void FillOutcomePaths()
        {
        }
    }
}
