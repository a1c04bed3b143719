/*
 * Holds the designer-side settings of a data grid form component, saves and loads them, and
 * derives from them the data names and outcome output data the form uses. After loading,
 * ReadComplete builds the parallel Fields and FieldTypes arrays from the chosen Type, and the
 * Columns and DefaultGroupingColumns getters hand those arrays to every column. The required,
 * optional and not-used outcome path lists are kept apart by setters that call one another and
 * stop once nothing more changes. Many getters hide their stored value behind the current
 * GridMode, so a value can read as false while the stored choice is kept. OutcomeScenarios joins
 * GridMode, DataName, Type and the outcome lists into per-path output descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Controls.ReportDesigner;
using TorveNor.Utilities;
using NorbeTix.UI.Forms;
using TorveNor;
using Welnotec.Designers.DynamicDataGrid.Editors;
using TorveNor.Utilities.Data;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Utilities.validation.Rules;

namespace Welnotec.Components
{
    /// <summary>
    /// A form component that reports one event (SelectionChanged) and, through IReadComplete, gets
    /// a call after loading so it can rebuild its field lists.
    /// </summary>
    public class SilverDynamicDataGrid : ContentBase<object>, ISilverFormEventsProvider, IFormComponent, IReadComplete
    {
        /// <summary>
        /// Category name under which the inline edit property (EditCellOnSingleClick) is grouped in
        /// the property grid.
        /// </summary>
        private const string INLINE_EDIT_NODE = "Inline Edit";

        private TextAlignment rowTextAlignment;

        #region IConfigurationElement Members

        /// <summary>
        /// Outcome paths that need the grid's data as output, and paths where it is optional; both
        /// are saved by Save and restored by Read, and their setters remove a path from one list
        /// when it is added to the other.
        /// </summary>
        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;

        /// <summary>
        /// Assigns the type field directly, not the Type property, so loading does not run the
        /// setter's side effects: EntityIDField is not cleared, definedType is not overwritten and
        /// no change notifications are raised.
        /// </summary>
        public override void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
        {
            base.Read(stream);
            this.requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            this.optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
            this.type = stream.GetValue<DecisionsType>("Type");
        }

        /// <summary>
        /// Writes the same three keys that Read expects; renaming a key here without changing Read
        /// would drop that value on the next load.
        /// </summary>
        public override void Save(TorveNor.Design.ConfigurationStorage.WriteStream stream)
        {
            base.Save(stream);
            stream.Add("RequiredOnOutputs", requiredOnOutputs);
            stream.Add("OptionalOnOutputs", optionalOnOutputs);
            stream.Add("Type", type);
        }

        #endregion

        #region IReadComplete
        /// <summary>
        /// Runs once loading is done, so Type is already restored when the field names and type
        /// names are derived from it.
        /// </summary>
        public void ReadComplete()
        {
            UpdateFieldsAndTypes();
        }

        #endregion

        #region Fields/Types

        [PropertyHidden]
        public string[] Paths
        {
            // Returns an empty array in place of null so callers can enumerate Paths without a
            // null check.
            get { return paths == null ? new string[0] : paths; }
            set { paths = value; OnPropertyChanged("Paths"); }
        }

        private string[] paths;

        [PropertyHidden]
        public string[] OutcomePaths
        {
            get { return outcomePaths; }
            set { 
            }
        }

        [PropertyClassification(3, "Required Outcome Scenarios", "Output Data")]
        [StringList("OutcomePaths", "no outcome paths")]
        [PropertyHiddenByValue("GridMode", GridMode.View, true)]
        public string[] RequiredOnOutputs
        {
            get { return requiredOnOutputs; }
            // The equality check stops the loop between this setter and OptionalOnOutputs.
            // Example: with required ["A"] and optional ["A","B"], setting required to ["A"] when
            // it was empty leaves olist as ["B"]; the counts differ (2 vs 1), so OptionalOnOutputs
            // becomes ["B"], whose setter finds nothing to remove from required, and the calls
            // end.
            set
            {
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value))
                    return;

                requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");
                    // List.Remove drops only the first match, so a path listed twice in the
                    // optional list keeps one copy there.
                    List<string> olist = new List<string>(optionalOnOutputs ?? new string[0]);
                    foreach (string required in requiredOnOutputs ?? new string[0])
                    {
                        if (olist.Contains(required)) 
                            olist.Remove(required);
                    }
                    // Comparing counts is enough, since the list only shrinks, and it avoids
                    // assigning, and notifying, when nothing was removed.
                    if((optionalOnOutputs ?? new string[0]).Length != olist.Count)
                        OptionalOnOutputs = olist.ToArray();
                

                // Both names are derived from the two outcome lists, so they must be notified
                // after every change to either list.
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(4, "Optional Outcome Scenarios", "Output Data")]
        [StringList("OutcomePaths", "no outcome paths")]
        [PropertyHiddenByValue("GridMode", GridMode.View, true)]
        public string[] OptionalOnOutputs
        {
            get { return optionalOnOutputs; }
            // Mirrors RequiredOnOutputs: a path set here is removed from the required list, so the
            // list assigned last keeps any shared path. This setter also notifies
            // UseAdditionalOutputProperties.
            set
            {
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value))
                    return;

                optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");

                List<string> rlist = new List<string>(requiredOnOutputs ?? new string[0]);
                foreach (string optional in optionalOnOutputs ?? new string[0])
                {
                        if (rlist.Contains(optional)) 
                            rlist.Remove(optional);
                }
                if((requiredOnOutputs ?? new string[0]).Length != rlist.Count)
                    RequiredOnOutputs = rlist.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(5, "Not Used Outcome Scenarios", "Output Data")]
        [StringList("OutcomePaths", "no outcome paths")]
        [PropertyHiddenByValue("GridMode", GridMode.View, true)]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // Every outcome path that is in neither list. Example: OutcomePaths
                // ["Done","Cancel","Save"], required ["Done"], optional ["Save"] gives ["Cancel"];
                // a null OutcomePaths gives an empty array.
                string[] usedPaths = (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            // Paths in the value are removed from both the required and optional lists; paths left
            // out of the value are not added to either, so this setter can only take paths out of
            // use.
            set
            {
                List<string> rlist = new List<string>(requiredOnOutputs ?? new string[0]);
                List<string> olist = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string notused in value ?? new string[0])
                {
                    if (rlist.Contains(notused)) 
                        rlist.Remove(notused);
                    if (olist.Contains(notused))
                        olist.Remove(notused);
                }
                if((requiredOnOutputs ?? new string[0]).Length != rlist.Count)
                    RequiredOnOutputs = rlist.ToArray();
                if((optionalOnOutputs ?? new string[0]).Length != olist.Count)
                    OptionalOnOutputs = olist.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        private string[] outcomePaths;

        [PropertyHidden]
        public bool ShowColumns
        {
            get
            {
                // True when the active pick mode has its source set: a Type for FixedDefinition,
                // or a defined type string for DefinedType.
                return ((pickTypes == PickTypes.FixedDefinition && Type != null) || (pickTypes == PickTypes.DefinedType && definedType != null));
            }
        }

        [ClientOption, WritableValue]
        [PropertyClassification(0, "Columns", "Column Information")]
        [PropertyHiddenByValue("ShowColumns", false, true)]
        [LinkArrayEditor(false, false, false)]
        public GridColumn[] Columns
        {
            // Hands the current Fields and FieldTypes to every column on each read, so columns see
            // the lists rebuilt by UpdateFieldsAndTypes; the same array instance is returned.
            get
            {
                FillFields(columns);
                return columns;
            }
            set
            {
                this.columns = value;
                FillFields(columns);
                OnPropertyChanged("Columns");
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Default Grouping Columns", "Column Information")]
        [PropertyHiddenByValue("Type", null, true)]
        [LinkArrayEditor(false, false, false)]
        public DefaultGroupingColumn[] DefaultGroupingColumns
        {
            get
            {
                // Same as Columns, but grouping columns only get the field names, not the type
                // names.
                FillGroupingFields(defaultGroupingColumn);
                return defaultGroupingColumn;
            }
            set
            {
                this.defaultGroupingColumn = value;
                FillGroupingFields(defaultGroupingColumn);
                OnPropertyChanged("DefaultGroupingColumns");
            }
        }

        [PropertyHidden, ClientOption]
        public string[] DefaultGroupingFields { get { return DefaultGroupingColumns?.Select(t => t.DefaultGroupingField).ToArray(); } }

        private GridColumn[] columns;
        private DefaultGroupingColumn[] defaultGroupingColumn;
        private DecisionsType type;
        private string dataName;
        private bool showActions;
        private bool showPreview;
        private string entityIDField;

        /// <summary>
        /// Extends the base data names with the selected item name and the input name when they are
        /// not empty, and with DataName + "_Selected" when AddAndRemove mode outputs the selected
        /// item.
        /// </summary>
        public override string[] GetDataNames()
        {
            List<string> dataNames = new List<string>(base.GetDataNames());
            if (!string.IsNullOrEmpty(SelectedItemDataName))
                dataNames.Add(SelectedItemDataName);
            if (!string.IsNullOrEmpty(InputDataName))
                dataNames.Add(InputDataName);

            if (GridMode == GridMode.AddAndRemove && OutputSelectedItem)
            {
                dataNames.Add(DataName + "_Selected");
            }
            return dataNames.ToArray();
        }

        /// <summary>
        /// Every column is given the component's own array references, not copies, so later
        /// assignments to Fields reach the columns only through the next FillFields call.
        /// </summary>
        protected void FillFields(GridColumn[] columns)
        {
            if (columns != null)
            {
                foreach (GridColumn column in columns)
                {
                    column.Fields = this.Fields;
                    column.FieldTypes = this.FieldTypes;
                }
            }
        }

        public void FillGroupingFields(DefaultGroupingColumn[] groupingColumns)
        {
            if (groupingColumns != null)
            {
                foreach (DefaultGroupingColumn column in groupingColumns)
                {
                    column.Fields = this.fields;
                }
            }
        }

        [ClientOption, WritableValue]
        [PropertyClassification(1, "Row Text Alignment", "View")]
        public TextAlignment RowTextAlignment
        {
            get { return rowTextAlignment; }
            set
            {
                ChangeProperty(ref rowTextAlignment, value, "TextAlignment");
            }
        }

        [ClientOption, WritableValue]
        [PropertyClassification(1, "Data Name", "Input Data")]
        [PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public string InputDataName
        {
            // Falls back to the output DataName when no input name is set. Example: DataName
            // "orders" and an empty inputDataName read as "orders".
            get
            {
                if (string.IsNullOrEmpty(inputDataName))
                    return dataName;
                else
                    return inputDataName;
            }
            set
            {
                ChangeProperty(ref inputDataName, value, "InputDataName", "InputData");
            }
        }

        [PropertyClassification(3, "PickTypes", "Input Data")]
        public PickTypes PickType
        {
            get { return pickTypes; }
            // No equality check, so every assignment notifies; Type, DefinedType and ShowColumns
            // are notified because their visibility or value depends on the pick mode.
            set
            {
                pickTypes = value;
                OnPropertyChanged("PickType");
                OnPropertyChanged("Type");
                OnPropertyChanged("DefinedType");
                OnPropertyChanged("ShowColumns");
            }
        }

        [WritableValue]
        [PropertyClassification(4, "Defined Columns", "Input Data")]
        [DefinedTypeEditor]
        [PropertyHiddenByValue("PickType", PickTypes.FixedDefinition, true)]
        public string DefinedType
        {
            get { return definedType; }
            // The Type setter overwrites definedType with the new type's Descriptor, so a value
            // set here is replaced when a non-null Type is chosen later.
            set
            {
                definedType = value;
                OnPropertyChanged("DefinedType");
                OnPropertyChanged("ShowColumns");
            }
        }

        [PropertyClassification(5, "Type", "Input Data")]
        [DecisionsTypePickerEditor(true)]
        [PropertyHiddenByValue("PickType", PickTypes.FixedDefinition, false)]
        public DecisionsType Type
        {
            get
            {
                return this.type;
            }
            // Returns early only when the current type is non-null and equal; assigning null when
            // it is already null still runs the rest.
            set
            {
                if (this.type != null && this.type.Equals(value))
                    return;

                this.type = value;

                // Setting Type to null leaves definedType unchanged.
                if (this.type != null)
                    this.definedType = this.type.Descriptor;
                // The old entity ID field may not exist on the new type, so it is cleared, and the
                // cached descriptions are dropped so GetDataDescriptionsForType computes them
                // again. Fields and FieldTypes are not rebuilt here; in this class that happens
                // only in ReadComplete.
                this.EntityIDField = null;
                _dataDescriptionForType = null;
                OnPropertyChanged("Type");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
                OnPropertyChanged("ShowColumns");
            }
        }

        [ClientOption, WritableValue]
        [PropertyClassification(10, "Select Default Item(s)", "Input Data")]
        [PropertyHiddenByValue("ShowDefaultSelection", false, true)]
        public bool SelectDefaultItems
        {
            // Reads as false when the mode hides row actions, for example in Edit, but the stored
            // value is kept and returns when the mode allows row actions again.
            get { return ShowRowActionsProperty ? selectDefaultItem : false; }
            set {
                ChangeProperty(ref selectDefaultItem, value, "SelectDefaultItems", "SelectedItemDataName", "ShowSelectAll", "SelectAll", "ShowSelectedDataName");
            }
        }

        [ClientOption, WritableValue]
        [PropertyClassification(10, "Select All Items", "Input Data")]
        [PropertyHiddenByValue("ShowSelectAll", false, true)]
        public bool SelectAll
        {
            // Masked by ShowRowActionsProperty like SelectDefaultItems; note that reading
            // ShowDefaultSelection outside SelectAndEdit clears the stored selectedAll value.
            get { return ShowRowActionsProperty ? selectedAll : false; }
            set
            {
                ChangeProperty(ref selectedAll, value, "SelectAll", "SelectDefaultItems", "SelectedItemDataName", "ShowSelectedDataName", "ShowDefaultSelection");
            }
        }

        [ClientOption, EmptyStringRule("You must fill in the data name.", TorveNor.BreakLevel.Warning), WritableValue]
        [PropertyClassification(11, "Selected Item(s) Data Name", "Input Data")]
        [PropertyHiddenByValue("ShowSelectedDataName", false, true)]
        public string SelectedItemDataName
        {
            // Three cases, with DataName "orders": AddAndRemove with OutputSelectedItem gives
            // "orders_Selected", which ignores any stored name; otherwise an empty stored name
            // gives "selected orders"; otherwise the stored name.
            get {
                if (this.GridMode == GridMode.AddAndRemove && OutputSelectedItem) {
                    return DataName + "_Selected";
                } else if (string.IsNullOrEmpty(selectedItemDataName)) return "selected " + DataName; else return this.selectedItemDataName; }
            set {
                ChangeProperty(ref selectedItemDataName, value, "SelectedItemDataName", "InputData", "OutcomeScenarios");
            }
        }

        private string inputDataName;
        private bool selectDefaultItem;
        private bool selectedAll;
        private string selectedItemDataName;
        private PickTypes pickTypes;
        private string definedType;

        #endregion

        #region Properties

        /// <summary>
        /// Starts in View mode, in which OutcomeScenarios returns null and the output properties
        /// are hidden.
        /// </summary>
        private GridMode gridMode = GridMode.View;

        [ClientOption, WritableValue, NullRule]
        [PropertyClassification(0, "Grid Mode", "Output Data")]
        public GridMode GridMode
        {
            get { return gridMode; }
            set { 
                // Many shown and masked properties are derived from GridMode, so they are all
                // passed along with it.
                ChangeProperty(ref gridMode, value, "GridMode", "OutcomeScenarios", "ShowPreviewProperty", "ShowActionsProperty", "ShowEntityIDFieldProperty", "ShowRowActionsProperty", "ShowDefaultSelection", "SelectDefaultItems", "ShowSelectAll", "SelectAll", "ShowSelectedDataName", "EditCellOnSingleClick"); 
            }
        }

        /// <summary>
        /// On by default, so in AddAndRemove mode every outcome scenario also outputs DataName +
        /// "_Selected".
        /// </summary>
        private bool outputSelectedItem = true;

        [PropertyClassification(11, "Output Selected Item", "Output Data")]
        [PropertyHiddenByValue("GridMode", GridMode.AddAndRemove, false)]
        [WritableValue]

        public bool OutputSelectedItem
        {
            get { return outputSelectedItem; }
            set
            {
                ChangeProperty(ref outputSelectedItem, value, "OutputSelectedItem", "InputData");
            }
        }
        
        private bool autoSelectFirstRow = true;

        [ClientOption, WritableValue]
        [PropertyClassification(1, "Auto Select FirstRow", "Output Data")]
        [PropertyHiddenByValue("GridMode", GridMode.Selection, false)]
        public bool AutoSelectFirstRow
        {
            get { return autoSelectFirstRow; }
            set
            {
                ChangeProperty(ref autoSelectFirstRow, value, "AutoSelectFirstRow");
            }
        }

        private bool showDeleteAction = true;

        [ClientOption, WritableValue]
        [PropertyClassification(1, "Show Delete Action", "Output Data")]
        [PropertyHiddenByValue("GridMode", GridMode.Edit, false)]
        public bool ShowDeleteAction
        {
            get { return showDeleteAction; }
            set
            {
                ChangeProperty(ref showDeleteAction, value, "ShowDeleteAction");
            }
        }

        [ClientOption, WritableValue]
        [PropertyClassification(1, "Data Name", "Output Data")]
        [PropertyHiddenByValue("GridMode", GridMode.View, true)]
        [FormDataPickerEditor]
        public override string DataName
        {
            // Backs the InputDataName fallback, the default and "_Selected" forms of
            // SelectedItemDataName, and the names in OutcomeScenarios.
            get { return dataName; }
            set { ChangeProperty(ref dataName, value, "DataName", "OutcomeScenarios"); }
        }

        private bool showRowActions = false;

        [ClientOption, WritableValue]
        [PropertyClassification(5, "Show Row Actions", "Preview & Actions")]
        [PropertyHiddenByValue("ShowRowActionsProperty", false, true)]
        public bool ShowRowActions
        {
            // Reads as false outside View, Selection and SelectAndEdit, whatever is stored.
            get { return ShowRowActionsProperty ? showRowActions : false; }
            set 
            {
                ChangeProperty(ref showRowActions, value, "ShowRowActions", "ShowEntityIDFieldProperty"); 
            }
        }

        private PreviewDisplayMode previewMode = PreviewDisplayMode.Disabled;

        [ClientOption, WritableValue]
        [PropertyClassification(10, "Show Preview", "Preview & Actions")]
        [PropertyHiddenByValue("ShowPreviewProperty", false, true)]
        public bool ShowPreview
        {
            // Reads as false unless the mode is View or Selection; PreviewMode and ShowActions
            // then collapse as well.
            get { return ShowPreviewProperty ? showPreview : false; }
            set
            {
                ChangeProperty(ref showPreview, value, "ShowPreview", "ShowActionsProperty", "ShowEntityIDFieldProperty"); 
            }
        }

        [ClientOption, WritableValue]
        [PropertyClassification(20, "Preview Display Mode", "Preview & Actions")]
        [PropertyHiddenByValue("ShowPreviewProperty", false, true)]
        [PropertyHiddenByValue("ShowPreview", false, true)]
        public PreviewDisplayMode PreviewMode
        {
            // Reads as Disabled whenever ShowPreview is false, so ShowActionsProperty and
            // ShowEntityIDFieldProperty turn false with it.
            get { return !ShowPreview ? PreviewDisplayMode.Disabled : previewMode; }
            set { 
                ChangeProperty(ref previewMode, value, "PreviewMode", "ShowActionsProperty", "ShowEntityIDFieldProperty"); 
            }
        }

        [ClientOption, WritableValue]
        [PropertyClassification(30, "Entity ID Field", "Preview & Actions")]
        [PropertyHiddenByValue("ShowEntityIDFieldProperty", true, false)]
        [SelectStringEditor("Fields", SelectStringEditorType.DropdownList, true)]
        public string EntityIDField
        {
            get { return entityIDField; }
            set { ChangeProperty(ref entityIDField, value, "EntityIDField"); }
        }

        [ClientOption, WritableValue]
        [PropertyClassification(40, "Show Actions in Preview", "Preview & Actions")]
        [PropertyHiddenByValue("ShowActionsProperty", false, true)]
        public bool ShowActions
        {
            get { return ShowActionsProperty ? showActions : false; }
            set
            {
                ChangeProperty(ref showActions, value, "ShowActions");
            }
        }

        [PropertyHidden, ClientOption]
        public virtual string SelectedItemDataNameKey { get { return "__selected" + ComponentId; } }

        private bool showRowLink;

        [ClientOption, WritableValue]
        [PropertyClassification(10, "Show Row Link", "Row Link")]
        public bool ShowRowLink
        {
            get { return showRowLink; }
            set
            {
                ChangeProperty(ref showRowLink, value, "ShowRowLink");
            }
        }

        private RowLinkType rowLink;

        [ClientOption, WritableValue]
        [PropertyClassification(20, "Row Link Type", "Row Link")]
        [PropertyHiddenByValue("ShowRowLink", false, true)]
        public RowLinkType RowLink
        {
            get { return rowLink; }
            set
            {
                ChangeProperty(ref rowLink, value, "RowLink");
            }
        }

        string linkUrl;

        [ClientOption, WritableValue]
        [RowLinkTextEditor("Fields", false)]
        [PropertyHiddenByValue("RowLink", RowLinkType.None, false)]
        [PropertyClassification(30, "Link Text", "Row Link")]
        public string LinkText
        {
            // The property grid hides this when RowLink is None, while LinkUrl is hidden only when
            // ShowRowLink is false.
            get { return linkText; }
            set
            {
                ChangeProperty(ref linkText, value, "LinkText");
            }
        }

        string linkText;

        [ClientOption, WritableValue]
        [RowLinkTextEditor("Fields", false)]
        [PropertyClassification(40, "Link URL", "Row Link")]
        [PropertyHiddenByValue("ShowRowLink", false, true)]
        public string LinkUrl
        {
            get { return linkUrl; }
            set
            {
                ChangeProperty(ref linkUrl, value, "LinkUrl");
            }
        }

        private string addButtonName;

        [ClientOption, WritableValue]
        [PropertyHidden]
        public string AddButtonName
        {
            get { return addButtonName; }
            set
            {
                ChangeProperty(ref addButtonName, value, "AddButtonName");
            }
        }

        private string removeButtonName;

        [ClientOption, WritableValue]
        [PropertyHidden]
        public string RemoveButtonName
        {
            get { return removeButtonName; }
            set
            {
                ChangeProperty(ref removeButtonName, value, "RemoveButtonName");
            }
        }

        private string[] fields;
        private string[] fieldTypes;

        [ClientOption, WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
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

        string cssClass;

        [WritableValue]
        [PropertyHidden]
        public string[] Fields
        {
            // Plain setter with no change notification; UpdateFieldsAndTypes assigns it, and it is
            // kept in index order with FieldTypes.
            get { return fields; }
            set { fields = value; }
        }

        [WritableValue]
        [PropertyHidden]
        public string[] FieldTypes
        {
            get { return fieldTypes; }
            set { fieldTypes = value; }
        }

        #endregion

        [PropertyHidden]
        public bool ShowRowActionsProperty
        {
            // Row actions, default selection and select all are offered only in these three modes.
            get { return GridMode == GridMode.View || GridMode == GridMode.Selection || GridMode == GridMode.SelectAndEdit; }
        }

        [PropertyHidden]
        public bool ShowDefaultSelection
        {
            // Reading this property also changes state: outside SelectAndEdit it sets the stored
            // selectedAll to false, so that choice is lost rather than only masked. It then
            // returns true only in Selection or SelectAndEdit while SelectAll is off.
            get
            {
                if (GridMode != GridMode.SelectAndEdit)
                    selectedAll = false;
                return (SelectAll == false && (GridMode == GridMode.Selection || GridMode == GridMode.SelectAndEdit));
            }
        }


        [PropertyHidden]
        public bool ShowSelectedDataName
        {
            // The selected items data name is asked for only when default selection is offered and
            // turned on.
            get { return ShowDefaultSelection && SelectDefaultItems; }
        }

        [PropertyHidden]
        public bool ShowSelectAll
        {
            get { return GridMode == GridMode.SelectAndEdit; }
        }

        [PropertyHidden]
        public bool ShowPreviewProperty
        {
            get
            {
                return GridMode == GridMode.View || GridMode == GridMode.Selection;
            }
        }

        [PropertyHidden]
        public bool ShowEntityIDFieldProperty
        {
            // An entity ID is needed when row actions are shown or a preview is active. Example:
            // Selection with ShowRowActions gives true; Edit gives false, since both mode checks
            // fail.
            get { return (ShowRowActionsProperty && ShowRowActions) || (ShowPreviewProperty && ShowPreview && PreviewMode != PreviewDisplayMode.Disabled); }
        }

        [PropertyHidden]
        public bool ShowActionsProperty
        {
            // Actions in the preview need the mode to allow previews, ShowPreview on and a display
            // mode other than Disabled.
            get { return ShowPreviewProperty && ShowPreview && PreviewMode != PreviewDisplayMode.Disabled; }
        }

        #region Events

        /// <summary>
        /// Used as a callback that returns a value; with several handlers attached, the delegate
        /// call returns the last handler's result. It is asked only for types that are not
        /// QuameVex.
        /// </summary>
        public event Func<DecisionsType, string> GetDecisionsTypeFullName;

        public event Action UpdateColumns;

        public event Action<List<string>> ColumnsTypeNotFound;


        #endregion

        #region Private Methods

        private object typeLock = new object();
        private DataDescription[] _dataDescriptionForType;

        /// <summary>
        /// Lazily caches the descriptions of Type. If the lookup throws, the error is logged and
        /// Type is set to null through its setter, which also clears EntityIDField and raises
        /// change notifications; the method then returns null, so callers must handle null.
        /// </summary>
        private DataDescription[] GetDataDescriptionsForType()
        {
            // The cache is checked before taking the lock and not again inside it.
            if (this._dataDescriptionForType == null && this.Type != null)
            {
                lock (typeLock)
                {
                    try
                    {
                        _dataDescriptionForType = DataUtilities.GetDataDescriptionsForType(Type, DataDescriptionType.Total);
                    }
                    catch (Exception ex)
                    {
                        this.Type = null;
                        new TorveNor.Log("DynamicDataGrid").Exception(ex);
                    }
                }
            }
            return this._dataDescriptionForType;
        }

        /// <summary>
        /// Builds two parallel arrays in which Fields[i] is a field name and FieldTypes[i] its type
        /// name. List fields and fields with no type are skipped, and a field whose type name comes
        /// back null or empty is dropped from both arrays so they stay aligned.
        /// </summary>
        private void UpdateFieldsAndTypes()
        {
            List<string> listFields = new List<string>();
            List<string> listTypes = new List<string>();
            foreach (DataDescription description in this.GetDataDescriptionsForType() ?? new DataDescription[0])
            {
                if (description.IsList || description.Type == null)
                    continue;
                QuameVex type = description.Type as QuameVex;
                // A QuameVex type supplies its own Silverlight name; other types go to the
                // GetDecisionsTypeFullName handler, and with no handler the field is skipped.
                string typeFullName = type != null ? type.SilverlightAssemblyQualifiedName : this.GetDecisionsTypeFullName != null ? this.GetDecisionsTypeFullName(description.Type) : null;
                if (!string.IsNullOrEmpty(typeFullName))
                {
                    listFields.Add(description.Name);
                    listTypes.Add(typeFullName);
                }
            }
            Fields = listFields.ToArray();
            FieldTypes = listTypes.ToArray();
        }

        #endregion

        #region ISilverFormEventsProvider Members

        public SilverFormEvent[] ProvidedEvents
        {
            // Builds a new array on every read, holding only SelectionChanged.
            get { return new SilverFormEvent[] { SilverFormEvents.SelectionChanged }; }

        }

        #endregion

        [PropertyHidden]
        public override bool ShowKeyTriggers
        {
            get
            {
                return false;
            }
        }

        [PropertyHidden, ClientOption]
        public string[] OutcomeDataNames { get { return OutcomeScenarios?.Select(s => s.OutputData.Select(d => d.Name)).ExpandLists().Distinct().ToArray(); } }

        [PropertyHidden, ClientOption, WritableValue]
        public GridColumnInfo[] ColModel { get; set; }

        /// <summary>
        /// An empty array, not null, when ColModel is unset.
        /// </summary>
        [PropertyHidden, ClientOption]
        public string[] ColNames { get { return ColModel?.Select(t => t.ColumnName).ToArray() ?? new string[0]; } }

        /// <summary>
        /// Despite its name, returns true when the column may be edited: allowEdit is set, the
        /// column is not flagged read-only, and its type is an enum or one of the listed string,
        /// bool, number or DateTime types.
        /// </summary>
        private bool IsColumnReadonly(GridColumn column, bool allowEdit)
        {
            string typeName = column.FullTypeName;
            bool isEnum = false;
            try
            {
                // Nullable types are unwrapped first, so int? is treated as Int32. If resolving
                // throws, the raw FullTypeName is kept and isEnum stays false.
                var type = TypeUtilities.FindTypeByFullName(column.FullTypeName, true);
                if (type.IsNullable())
                {
                    type = Nullable.GetUnderlyingType(type);
                }
                isEnum = type.IsEnum;
                typeName = type.AssemblyQualifiedName;
            }
            catch
            {
                typeName = column.FullTypeName;
                // ignored
            }

            // Matches prefixes of assembly-qualified names; the trailing comma keeps
            // "System.Int32," from matching longer names. A null type name skips the type test, so
            // only IsReadOnly decides. Example: "System.Int32, mscorlib, ..." matches, so result
            // is false and the column is editable when allowEdit is true.
            bool result = column.IsReadOnly || (!isEnum && typeName != null && !typeName.StartsWith("System.String,")
                         && !typeName.StartsWith("System.Boolean,")
                         && !typeName.StartsWith("System.Int64,")
                         && !typeName.StartsWith("System.Int32,")
                         && !typeName.StartsWith("System.Int16,")
                         && !typeName.StartsWith("System.Byte,")
                         && !typeName.StartsWith("System.UInt64,")
                         && !typeName.StartsWith("System.UInt32,")
                         && !typeName.StartsWith("System.UInt16,")
                         && !typeName.StartsWith("System.Single,")
                         && !typeName.StartsWith("System.Double,")
                         && !typeName.StartsWith("System.Decimal,")
                         && !typeName.StartsWith("System.DateTime,"));
            return allowEdit && !result;
        }

        [PropertyHidden, ClientOption]
        public virtual string[] SyncableDataNames { get { return new string[] { DataName, SelectedItemDataName }; } }

        [PropertyHidden]
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // No outcome data in View mode, without a data name, or without a Type.
                if (GridMode == GridMode.View || string.IsNullOrWhiteSpace(DataName) || Type == null)
                    return null;
                // Only Selection outputs a single item; every other non-View mode outputs a list.
                bool isList = GridMode != GridMode.Selection;

                DataDescription dataDescription = new DataDescription(Type, DataName, isList, false, false);

                List<OutcomeScenarioData> result = new List<OutcomeScenarioData>();
                foreach (var path in RequiredOnOutputs ?? new string[0])
                {
                    result.Add(new OutcomeScenarioData(path, new DataDescription[] { dataDescription }));
                }

                // Optional paths get a description that differs from the required one only in the
                // fourth constructor argument.
                dataDescription = new DataDescription(Type, DataName, isList, true, false);

                // Except skips optional paths already listed as required and also removes
                // duplicate paths.
                foreach (var path in (OptionalOnOutputs ?? new string[0]).Except(RequiredOnOutputs ?? new string[0]))
                {
                    result.Add(new OutcomeScenarioData(path, new DataDescription[] { dataDescription }));
                }

                // Adds a single-item DataName + "_Selected" description to every scenario.
                // Example: required ["Done"], optional ["Save"] and DataName "orders" give two
                // scenarios, each outputting "orders" as a list and "orders_Selected".
                if (GridMode == GridMode.AddAndRemove && OutputSelectedItem)
                {
                    foreach(OutcomeScenarioData scn in result)
                    {
                        scn.OutputData = (scn.OutputData ?? new DataDescription[0]).Concat(
                            new DataDescription[] { new DataDescription(Type, DataName + "_Selected", false, true, false) }
                            ).ToArray();
                    }
                }

                return result.ToArray();
            }
        }

        bool editCellOnSingleClick = false;

        [WritableValue]
        [ClientOption]
        [PropertyHiddenByValue("GridMode", GridMode.Edit, false)]
        [PropertyClassification(2, "Edit Cell On Click", INLINE_EDIT_NODE)]
        public bool EditCellOnSingleClick
        {
            get { return editCellOnSingleClick; }
            // No equality check, so every assignment raises the change notification.
            set { editCellOnSingleClick = value; OnPropertyChanged("EditCellOnSingleClick"); }
        }

    }
}
