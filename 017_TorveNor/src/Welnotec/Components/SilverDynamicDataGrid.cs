/*
 * Implements a form data-grid component that is configured at design time and fed with rows at run
 * time. Choosing a Type runs LoadFields, which builds the GridColumn list and the parallel
 * Fields/FieldTypes arrays; ReadComplete rebuilds the arrays after loading, and BeforeSerializing
 * turns the columns into the ColModel sent to the client. At run time, rows arrive through
 * ConsumeData, the ServerData setter, Sync or restored server state, and are stored in `data` as
 * (id, ReportRow, source object) tuples built by BuildRowData. Selection is tracked both by row id
 * and as `SelectedRowsData`. Client selections, removed rows and inline edits come back through
 * the ClientData or SetControlValue setters, which update those tuples. GetValue then produces the
 * output for the current GridMode.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Profiler;
using TorveNor.Utilities.validation.Rules;
using Welnotec.Components;
using Welnotec.Designers.Forms.Containers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Welnotec.Components
{
	/// <summary>
	/// Implements many form, producer, consumer and sync interfaces. All of them share the same
	/// `data` row store, the configured `columns` and the chosen `type`.
	/// </summary>
	public class SilverDynamicDataGrid : ContentBase<object>, IControlDataToClientDataConverter, ISilverFormDataProducer, IDataProducer, ISilverFormDataConsumer, IDataConsumer, IBeforeFormSessionSurfaceSerializing, INotifyControlValueChanged, IStartUpEventProvider, IDataGrid, IFormComponent, ISyncableControl, ISilverFormEventsProvider, IReadComplete, IBeforeWrite, IChildFormSessionSurfaceAware
	{
		/// <summary>
		/// The comparer is created before the ListData so that the store can be built with it. Its
		/// ColumnNames stay empty until AfterReadComplete fills them.
		/// </summary>
		public SilverDynamicDataGrid()
		{
			this.Initialize();
			this.comparer = new DynamicDataGridComparer();
			// The same comparer instance stays referenced here. Later changes to its ColumnNames
			// therefore take effect without rebuilding the store.
			this.data = new ListData<ReportRow>(this.comparer);
		}

		private void Initialize()
		{
			// A fresh id is made per instance. ComponentId is reused as Key, in the "__selected" +
			// ComponentId selection names, and as the pair names read and written by ClientData
			// and ControlValues.
			this.ComponentId = Guid.NewGuid().ToString();
			base.ComponentName = "Dynamic DataGrid";
			base.RequestedWidth = 300.0;
			base.RequestedHeight = 300.0;
		}

		private void AfterReadComplete()
		{
			// Null Columns gives the comparer an empty name list instead of null. Reading Columns
			// also runs FillFields as a side effect.
			this.comparer.ColumnNames = this.Columns?.Select((GridColumn t) => t.FieldName).ToArray<string>() ?? new string[0];
		}

		/// <summary>
		/// Rebuilds every column from the read data descriptions of `type` and replaces any
		/// previously configured Columns. List-typed members are skipped. Members whose type name
		/// cannot be resolved are collected and reported once through ColumnsTypeNotFound. Without
		/// a type it returns at once and leaves Columns as they were.
		/// </summary>
		private void LoadFields()
		{
			if (this.type == null)
			{
				return;
			}
			List<GridColumn> list = new List<GridColumn>();
			// A null result from the cached lookup, which happens when it failed or no type is
			// set, becomes an empty array, so the loop simply adds nothing.
			DataDescription[] dataDescriptions = this.GetDataDescriptionsForType() ?? new DataDescription[0];
			List<string> namesWithoutType = new List<string>();
			foreach (DataDescription dataDescription in dataDescriptions)
			{
				if (!dataDescription.IsList)
				{
					if (dataDescription.Type == null)
					{
						// Typeless members with a blank name are dropped without being reported.
						if (!string.IsNullOrWhiteSpace(dataDescription.Name))
						{
							namesWithoutType.Add(dataDescription.Name);
						}
					}
					else
					{
						string fullTypeName = null;
						QuameVex quameVex;
						// For a QuameVex, the CLR type is found by full name. Enums keep the CLR
						// assembly-qualified name and every other type keeps the
						// SilverlightAssemblyQualifiedName, so IsColumnReadonly and
						// GetGridColumnInfo can later find the enum by this name.
						if ((quameVex = (dataDescription.Type as QuameVex)) != null)
						{
							Type type = TypeUtilities.FindTypeByFullName(quameVex.FullName, true);
							if (type.IsEnum)
							{
								fullTypeName = type.AssemblyQualifiedName;
							}
							else
							{
								fullTypeName = quameVex.SilverlightAssemblyQualifiedName;
							}
						}
						else if (this.GetDecisionsTypeFullName != null)
						{
							fullTypeName = this.GetDecisionsTypeFullName(dataDescription.Type);
						}
						if (string.IsNullOrEmpty(fullTypeName))
						{
							namesWithoutType.Add(dataDescription.Name);
						}
						else
						{
							// New columns start groupable but not sortable, visible, 100 wide, and
							// editable only in InlineEdit. Because CanSort is false,
							// ApplyDefaultSortingAndSetRows ignores them until sorting is switched
							// on for the column.
							GridColumn item = new GridColumn
							{
								CanGroup = true,
								CanSort = false,
								OrderBy = SortOrder.None,
								IsVisible = true,
								Title = dataDescription.Name,
								FieldName = dataDescription.Name,
								Width = 100,
								FullTypeName = fullTypeName,
								IsEditable = (this.GridMode == GridMode.InlineEdit),
								CanBeNull = dataDescription.CanBeNull
							};
							list.Add(item);
						}
					}
				}
			}
			// The missing-type event is raised only when at least one name is missing and
			// something is subscribed.
			if (namesWithoutType.Count > 0 && this.ColumnsTypeNotFound != null)
			{
				this.ColumnsTypeNotFound(namesWithoutType);
			}
			// The Columns setter copies the current Fields arrays into each column, but Fields is
			// recomputed on the next line. The columns pick up the new arrays the next time the
			// Columns getter runs FillFields.
			this.Columns = list.ToArray();
			this.UpdateFieldsAndTypes();
			// Copying the delegate to a local before the null test means an unsubscribe between
			// the test and the call cannot lead to invoking null.
			Action updateColumns = this.UpdateColumns;
			if (updateColumns == null)
			{
				return;
			}
			updateColumns();
		}

		/// <summary>
		/// Restores the three values written by Save. The key strings must stay identical to those
		/// used in Save.
		/// </summary>
		public override void Read(ReadStream stream)
		{
			base.Read(stream);
			this.requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
			this.optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
			this.type = stream.GetValue<DecisionsType>("Type");
		}

		/// <summary>
		/// Persists the outcome lists and the chosen type under the keys Read expects.
		/// </summary>
		public override void Save(WriteStream stream)
		{
			base.Save(stream);
			stream.Add("RequiredOnOutputs", this.requiredOnOutputs);
			stream.Add("OptionalOnOutputs", this.optionalOnOutputs);
			stream.Add("Type", this.type);
		}

		/// <summary>
		/// After loading, Fields/FieldTypes are rebuilt from the restored type first. Only then
		/// does AfterReadComplete read Columns, whose getter copies those fresh arrays into every
		/// column before their names go to the comparer.
		/// </summary>
		public override void ReadComplete()
		{
			base.ReadComplete();
			this.UpdateFieldsAndTypes();
			this.AfterReadComplete();
		}

		[PropertyHidden]
		public string[] Paths
		{
			// Never returns null. An unset cache reads as an empty array.
			get
			{
				string[] result;
				if ((result = this.paths) == null)
				{
					result = new string[0];
				}
				return result;
			}
			set
			{
				this.paths = value;
				base.OnPropertyChanged("Paths");
			}
		}

		/// <summary>
		/// Runs on every OutcomePaths read. It copies the surface's outbound scenario names into
		/// `outcomePaths` and compares their count with the cached `paths`. Example: `paths` holds
		/// 3 names and the surface now has 2, so RefreshOutcomePath calls the helper, `paths`
		/// becomes the 2 names and OutcomePaths is announced. If the surface grew to 4, the helper
		/// is skipped, but `paths` is still updated.
		/// </summary>
		private void FillOutcomePaths()
		{
			if (base.Surface != null)
			{
				FormSurface formSurface = base.Surface as FormSurface;
				if (formSurface != null)
				{
					this.outcomePaths = formSurface.OutboundScenarioNames;
					bool pathCountUnchanged = true;
					// Only a change in the number of names triggers the refresh. A same-length
					// list with different names leaves `paths` untouched.
					if (this.Paths.Length != formSurface.OutboundScenarioNames.Length)
					{
						this.RefreshOutcomePath();
						pathCountUnchanged = false;
						// Assigned to the field rather than through Paths, so no "Paths"
						// notification is raised here.
						this.paths = formSurface.OutboundScenarioNames;
					}
					if (this.outcomePaths.Length >= 0 && !pathCountUnchanged)
					{
						base.OnPropertyChanged("OutcomePaths");
					}
				}
			}
		}

		[PropertyHidden]
		public string[] OutcomePaths
		{
			// Without a FormSurface the cache is never filled, so this can return null. Callers
			// below guard with `?? new string[0]` or IsEmpty.
			get
			{
				this.FillOutcomePaths();
				return this.outcomePaths;
			}
			// Writes are ignored. The value is always taken from the form surface.
			set
			{
			}
		}

		[PropertyHidden]
		[PropertyClassification(3, "Required Outcome Scenarios", new string[]
		{
			"Output Data"
		})]
		[PropertyHiddenByValue("GridMode", GridMode.InfoOnly, true)]
		[StringList("OutcomePaths", "no outcome paths")]
		public string[] RequiredOnOutputs
		{
			get
			{
				return this.requiredOnOutputs;
			}
			// Keeps the required and optional lists disjoint: paths that become required are
			// removed from the optional list. Example: optional [A,B] and required set to [B,C]
			// leaves optional [A]. That setter then finds nothing of [A] in [B,C], its length
			// check fails, and the back-and-forth stops.
			set
			{
				// An unchanged value returns before anything is raised. Together with the length
				// checks below, this ends the mutual calls between the two setters.
				if (this.requiredOnOutputs.AreEqual(value))
				{
					return;
				}
				this.requiredOnOutputs = value;
				base.OnPropertyChanged("RequiredOnOutputs");
				List<string> list = new List<string>(this.optionalOnOutputs ?? new string[0]);
				foreach (string item in (this.requiredOnOutputs ?? new string[0]))
				{
					if (list.Contains(item))
					{
						list.Remove(item);
					}
				}
				// The optional list is reassigned only when something was actually removed, as
				// shown by a shorter length.
				if ((this.optionalOnOutputs ?? new string[0]).Length != list.Count)
				{
					this.OptionalOnOutputs = list.ToArray();
				}
				base.OnPropertyChanged("NotUsedOnOutputs");
				base.OnPropertyChanged("OutcomeScenarios");
			}
		}

		[PropertyHidden]
		[PropertyClassification(4, "Optional Outcome Scenarios", new string[]
		{
			"Output Data"
		})]
		[PropertyHiddenByValue("GridMode", GridMode.InfoOnly, true)]
		[StringList("OutcomePaths", "no outcome paths")]
		public string[] OptionalOnOutputs
		{
			get
			{
				return this.optionalOnOutputs;
			}
			// Mirror of RequiredOnOutputs: paths that become optional are pulled out of the
			// required list. This setter also announces UseAdditionalOutputProperties.
			set
			{
				if (this.optionalOnOutputs.AreEqual(value))
				{
					return;
				}
				this.optionalOnOutputs = value;
				base.OnPropertyChanged("OptionalOnOutputs");
				base.OnPropertyChanged("UseAdditionalOutputProperties");
				List<string> list = new List<string>(this.requiredOnOutputs ?? new string[0]);
				foreach (string item in (this.optionalOnOutputs ?? new string[0]))
				{
					if (list.Contains(item))
					{
						list.Remove(item);
					}
				}
				if ((this.requiredOnOutputs ?? new string[0]).Length != list.Count)
				{
					this.RequiredOnOutputs = list.ToArray();
				}
				base.OnPropertyChanged("NotUsedOnOutputs");
				base.OnPropertyChanged("OutcomeScenarios");
			}
		}

		[StringList("OutcomePaths", "no outcome paths")]
		[PropertyClassification(5, "Not Used Outcome Scenarios", new string[]
		{
			"Output Data"
		})]
		[PropertyHiddenByValue("GridMode", GridMode.InfoOnly, true)]
		[PropertyHidden]
		public string[] NotUsedOnOutputs
		{
			// Not-used is derived, never stored: it is every outcome path in neither list.
			// Example: paths [Done, Cancel, Back], required [Done] and optional [Cancel] give
			// [Back].
			get
			{
				string[] usedPaths = (this.optionalOnOutputs ?? new string[0]).Concat(this.requiredOnOutputs ?? new string[0]).ToArray<string>();
				return (from p in this.OutcomePaths ?? new string[0]
				where !usedPaths.Contains(p)
				select p).ToArray<string>();
			}
			// Marking paths as not used removes them from both lists through their setters. Paths
			// not listed in `value` keep their current category.
			set
			{
				List<string> requiredPaths = new List<string>(this.requiredOnOutputs ?? new string[0]);
				List<string> optionalPaths = new List<string>(this.optionalOnOutputs ?? new string[0]);
				foreach (string path in value ?? new string[0])
				{
					if (requiredPaths.Contains(path))
					{
						requiredPaths.Remove(path);
					}
					if (optionalPaths.Contains(path))
					{
						optionalPaths.Remove(path);
					}
				}
				if ((this.requiredOnOutputs ?? new string[0]).Length != requiredPaths.Count)
				{
					this.RequiredOnOutputs = requiredPaths.ToArray();
				}
				if ((this.optionalOnOutputs ?? new string[0]).Length != optionalPaths.Count)
				{
					this.OptionalOnOutputs = optionalPaths.ToArray();
				}
				base.OnPropertyChanged("NotUsedOnOutputs");
				base.OnPropertyChanged("OutcomeScenarios");
			}
		}

		[PropertyClassification(106, "Outcome Scenarios", new string[]
		{
			"Outcome Scenarios"
		})]
		[PropertyHiddenByValue("GridMode", GridMode.InfoOnly, true)]
		[OutcomeScenariosEditor]
		public OutcomeScenario[] OutcomePathsWithOutcomeType
		{
			// Recomputed on every read from the three lists, and also cached in
			// `outcomeScenarios`.
			get
			{
				return this.outcomeScenarios = OutcomeScenario.GetOutcomeScenarios(this.OutcomePaths, this.RequiredOnOutputs, this.OptionalOnOutputs);
			}
			// The lists are applied in order: required first, then optional, which removes its
			// paths from required, then not-used, which strips what remains. A path therefore ends
			// up only in the category the editor gave it.
			set
			{
				this.outcomeScenarios = value;
				this.RequiredOnOutputs = (from os in this.outcomeScenarios
				where os.OutcomeType == OutcomeType.Required
				select os.OutcomePath).ToArray<string>();
				this.OptionalOnOutputs = (from os in this.outcomeScenarios
				where os.OutcomeType == OutcomeType.Optional
				select os.OutcomePath).ToArray<string>();
				this.NotUsedOnOutputs = (from os in this.outcomeScenarios
				where os.OutcomeType == OutcomeType.NotUsed
				select os.OutcomePath).ToArray<string>();
				base.OnPropertyChanged("RequiredOnOutputs");
				base.OnPropertyChanged("NotUsedOnOutputs");
				base.OnPropertyChanged("OutcomePathsWithOutcomeType");
			}
		}

		[PropertyHidden]
		public bool ShowColumns
		{
			get
			{
				// Columns are shown only once the chosen pick mode has what it needs: a Type for
				// PickType, or a defined type name for DefinedColumn.
				return (this.pickTypes == PickTypes.PickType && this.Type != null) || (this.pickTypes == PickTypes.DefinedColumn && this.definedType != null);
			}
		}

		[PropertyHiddenByValue("ShowColumns", false, true)]
		[PropertyClassification(0, "Columns", new string[]
		{
			"Column Information"
		})]
		[ClientOption]
		[WritableValue]
		[LinkArrayEditor(false, false, false, ArraySortOrder.None, false)]
		public GridColumn[] Columns
		{
			// Every read copies the current Fields and FieldTypes array references into each
			// column. Columns therefore always share the same arrays as the grid.
			get
			{
				this.FillFields(this.columns);
				return this.columns;
			}
			set
			{
				this.columns = value;
				this.FillFields(this.columns);
				base.OnPropertyChanged("Columns");
			}
		}

		[WritableValue]
		[LinkArrayEditor(false, false, false, ArraySortOrder.None, false)]
		[PropertyClassification(0, "Default Grouping Columns", new string[]
		{
			"Column Information"
		})]
		[PropertyHiddenByValue("Type", null, true)]
		public DefaultGroupingColumn[] DefaultGroupingColumns
		{
			get
			{
				// Like Columns, each grouping column receives the current field list on every
				// read, but not the field types.
				this.FillGroupingFields(this.defaultGroupingColumn);
				return this.defaultGroupingColumn;
			}
			set
			{
				this.defaultGroupingColumn = value;
				this.FillGroupingFields(this.defaultGroupingColumn);
				base.OnPropertyChanged("DefaultGroupingColumns");
			}
		}

		[PropertyHidden]
		[ClientOption]
		public string[] DefaultGroupingFields
		{
			// Null when no grouping columns are set. Otherwise the result holds one field name per
			// entry, in the same order.
			get
			{
				DefaultGroupingColumn[] defaultGroupingColumns = this.DefaultGroupingColumns;
				if (defaultGroupingColumns == null)
				{
					return null;
				}
				return (from t in defaultGroupingColumns
				select t.DefaultGroupingField).ToArray<string>();
			}
		}

		/// <summary>
		/// Extends the base data names with the selected-item name, the input name and, for
		/// OutputAll with OutputSelectedItem, the DataName + "_Selected" output. Each name is added
		/// only when it is not empty.
		/// </summary>
		public override string[] GetDataNames()
		{
			List<string> list = new List<string>(base.GetDataNames());
			if (!string.IsNullOrEmpty(this.SelectedItemDataName))
			{
				list.Add(this.SelectedItemDataName);
			}
			if (!string.IsNullOrEmpty(this.InputDataName))
			{
				list.Add(this.InputDataName);
			}
			if (this.GridMode == GridMode.OutputAll && this.OutputSelectedItem)
			{
				list.Add(this.OutputAllSelectedItemDataName());
			}
			return list.ToArray();
		}

		/// <summary>
		/// Hands the same Fields and FieldTypes arrays to each column, for example for editors that
		/// pick a field name.
		/// </summary>
		protected void FillFields(GridColumn[] columns)
		{
			if (columns != null)
			{
				foreach (GridColumn gridColumn in columns)
				{
					gridColumn.Fields = this.Fields;
					gridColumn.FieldTypes = this.FieldTypes;
				}
			}
		}

		/// <summary>
		/// Reads the backing field directly, so grouping columns get the same array instance that
		/// Fields returns.
		/// </summary>
		public void FillGroupingFields(DefaultGroupingColumn[] groupingColumns)
		{
			if (groupingColumns != null)
			{
				foreach (DefaultGroupingColumn defaultGroupingColumn in groupingColumns)
				{
					defaultGroupingColumn.Fields = this.fields;
				}
			}
		}

		[ClientOption]
		[PropertyClassification(1, "Row Text Alignment", new string[]
		{
			"View"
		})]
		[WritableValue]
		public TextAlignment RowTextAlignment
		{
			get
			{
				return this.rowTextAlignment;
			}
			// This is the fallback alignment that GetGridColumnInfo uses for columns whose
			// AllowTextAlignment is false.
			set
			{
				base.ChangeProperty<TextAlignment>(ref this.rowTextAlignment, value, new string[]
				{
					"TextAlignment"
				});
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Data Name", new string[]
		{
			"Input Data"
		})]
		[PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
		public string InputDataName
		{
			// Falls back to the output DataName when no input name is set. Example: DataName
			// "Orders" with no input name makes the grid read its rows from "Orders" as well.
			get
			{
				if (string.IsNullOrEmpty(this.inputDataName))
				{
					return this.dataName;
				}
				return this.inputDataName;
			}
			set
			{
				base.ChangeProperty<string>(ref this.inputDataName, value, new string[]
				{
					"InputDataName",
					"InputData"
				});
			}
		}

		[WritableValue]
		[PropertyClassification(3, "PickTypes", new string[]
		{
			"Input Data"
		})]
		public PickTypes PickType
		{
			get
			{
				return this.pickTypes;
			}
			// Type, DefinedType and ShowColumns are announced too, because their visibility
			// attributes depend on the pick mode.
			set
			{
				this.pickTypes = value;
				base.OnPropertyChanged("PickType");
				base.OnPropertyChanged("Type");
				base.OnPropertyChanged("DefinedType");
				base.OnPropertyChanged("ShowColumns");
			}
		}

		[PropertyHiddenByValue("PickType", PickTypes.PickType, true)]
		[PropertyClassification(4, "Defined Columns", new string[]
		{
			"Input Data"
		})]
		[DefinedTypeEditor]
		[WritableValue]
		public string DefinedType
		{
			get
			{
				return this.definedType;
			}
			// Only the name is stored here. It is resolved to a DecisionsType later, in
			// BeforeWrite or when UpdateRuleDataTrigger is set.
			set
			{
				this.definedType = value;
				base.OnPropertyChanged("DefinedType");
				base.OnPropertyChanged("ShowColumns");
			}
		}

		[DecisionsTypePickerEditor(true)]
		[PropertyClassification(5, "Type", new string[]
		{
			"Input Data"
		})]
		[PropertyHiddenByValue("PickType", PickTypes.PickType, false)]
		public DecisionsType Type
		{
			get
			{
				return this.type;
			}
			// Swapping the type resets everything derived from it: the defined type name,
			// EntityIDField, the description cache, and (through LoadFields) the columns.
			set
			{
				// Setting an equal type returns early only when a type is already set. Assigning
				// null over null still runs the reset.
				if (this.type != null && this.type.Equals(value))
				{
					return;
				}
				this.type = value;
				this.definedType = null;
				// For BaseProfiledObject types, the type's descriptor is kept as the defined type
				// name.
				if (this.type != null && typeof(BaseProfiledObject).IsAssignableFrom(this.type.GetNativeType()))
				{
					this.definedType = this.type.Descriptor;
				}
				this.EntityIDField = null;
				// The description cache must be cleared before LoadFields. Otherwise the columns
				// would be rebuilt from the previous type's members.
				this._dataDescriptionForType = null;
				this.LoadFields();
				base.OnPropertyChanged("Type");
				base.OnPropertyChanged("InputData");
				base.OnPropertyChanged("OutcomeScenarios");
				base.OnPropertyChanged("ShowColumns");
			}
		}

		[ClientOption]
		[PropertyClassification(10, "Select Default Item(s)", new string[]
		{
			"Input Data"
		})]
		[PropertyHiddenByValue("ShowDefaultSelection", false, true)]
		[WritableValue]
		public bool SelectDefaultItems
		{
			// Only modes that show row actions (InfoOnly, SingleSelect, MultipleSelect) can report
			// true, whatever value is stored.
			get
			{
				return this.ShowRowActionsProperty && this.selectDefaultItem;
			}
			set
			{
				base.ChangeProperty<bool>(ref this.selectDefaultItem, value, new string[]
				{
					"SelectDefaultItems",
					"SelectedItemDataName",
					"ShowSelectAll",
					"SelectAll",
					"ShowSelectedDataName"
				});
			}
		}

		[PropertyClassification(10, "Select All Items", new string[]
		{
			"Input Data"
		})]
		[PropertyHiddenByValue("ShowSelectAll", false, true)]
		[WritableValue]
		[ClientOption]
		public bool SelectAll
		{
			// Gated the same way as SelectDefaultItems. ShowDefaultSelection may also clear the
			// stored flag when the mode is not MultipleSelect.
			get
			{
				return this.ShowRowActionsProperty && this.selectedAll;
			}
			set
			{
				base.ChangeProperty<bool>(ref this.selectedAll, value, new string[]
				{
					"SelectAll",
					"SelectDefaultItems",
					"SelectedItemDataName",
					"ShowSelectedDataName",
					"ShowDefaultSelection"
				});
			}
		}

		[ClientOption]
		[EmptyStringRule("You must fill in the data name.", BreakLevel.Fatal)]
		[PropertyClassification(11, "Selected Item(s) Data Name", new string[]
		{
			"Input Data"
		})]
		[PropertyHiddenByValue("ShowSelectedDataName", false, true)]
		[WritableValue]
		public string SelectedItemDataName
		{
			// Three cases, for example with DataName "Orders": OutputAll with OutputSelectedItem
			// gives "Orders_Selected"; no stored name gives "selected Orders"; otherwise the
			// stored name is returned.
			get
			{
				if (this.GridMode == GridMode.OutputAll && this.OutputSelectedItem)
				{
					return this.OutputAllSelectedItemDataName();
				}
				if (string.IsNullOrEmpty(this.selectedItemDataName))
				{
					return "selected " + this.DataName;
				}
				return this.selectedItemDataName;
			}
			set
			{
				base.ChangeProperty<string>(ref this.selectedItemDataName, value, new string[]
				{
					"SelectedItemDataName",
					"InputData",
					"OutcomeScenarios"
				});
			}
		}

		[PropertyHiddenByValue("GridMode", GridMode.OutputAll, false)]
		[WritableValue]
		[PropertyClassification(11, "Output Selected Item", new string[]
		{
			"Output Data"
		})]
		public bool OutputSelectedItem
		{
			get
			{
				return this.outputSelectedItem;
			}
			set
			{
				base.ChangeProperty<bool>(ref this.outputSelectedItem, value, new string[]
				{
					"OutputSelectedItem",
					"InputData"
				});
			}
		}

		/// <summary>
		/// Re-applies the InlineEdit rule to the IsEditable flag of each existing column. Each read
		/// of Columns also re-runs FillFields.
		/// </summary>
		private void UpdateColumnInfo()
		{
			GridColumn[] columns = this.Columns;
			if (columns != null && columns.Length != 0)
			{
				foreach (GridColumn gridColumn in this.Columns)
				{
					gridColumn.IsEditable = (this.GridMode == GridMode.InlineEdit);
				}
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(0, "Grid Mode", new string[]
		{
			"Output Data"
		})]
		[NullRule]
		public GridMode GridMode
		{
			get
			{
				return this.gridMode;
			}
			// The long list of notified names covers every property whose getter or visibility
			// attribute reads GridMode.
			set
			{
				base.ChangeProperty<GridMode>(ref this.gridMode, value, new string[]
				{
					"GridMode",
					"OutcomeScenarios",
					"ShowPreviewProperty",
					"ShowActionsProperty",
					"ShowEntityIDFieldProperty",
					"ShowRowActionsProperty",
					"ShowDefaultSelection",
					"SelectDefaultItems",
					"ShowSelectAll",
					"SelectAll",
					"ShowSelectedDataName",
					"EditCellOnSingleClick"
				});
				// Runs after the mode is stored so that the columns' editable flags follow the new
				// mode.
				this.UpdateColumnInfo();
			}
		}

		[WritableValue]
		[ClientOption]
		[PropertyHiddenByValue("GridMode", GridMode.SingleSelect, false)]
		[PropertyClassification(1, "Auto Select FirstRow", new string[]
		{
			"Output Data"
		})]
		public bool AutoSelectFirstRow
		{
			get
			{
				return this.autoSelectFirstRow;
			}
			set
			{
				base.ChangeProperty<bool>(ref this.autoSelectFirstRow, value, new string[]
				{
					"AutoSelectFirstRow"
				});
			}
		}

		[WritableValue]
		[PropertyHiddenByValue("GridMode", GridMode.InlineEdit, false)]
		[ClientOption]
		[PropertyClassification(1, "Show Delete Action", new string[]
		{
			"Output Data"
		})]
		public bool ShowDeleteAction
		{
			get
			{
				return this.showDeleteAction;
			}
			set
			{
				base.ChangeProperty<bool>(ref this.showDeleteAction, value, new string[]
				{
					"ShowDeleteAction"
				});
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyHiddenByValue("GridMode", GridMode.InfoOnly, true)]
		[FormDataPickerEditor(false)]
		[PropertyClassification(1, "Data Name", new string[]
		{
			"Output Data"
		})]
		public override string DataName
		{
			get
			{
				return this.dataName;
			}
			set
			{
				base.ChangeProperty<string>(ref this.dataName, value, new string[]
				{
					"DataName",
					"OutcomeScenarios"
				});
			}
		}

		[WritableValue]
		[PropertyHiddenByValue("ShowRowActionsProperty", false, true)]
		[ClientOption]
		[PropertyClassification(5, "Show Row Actions", new string[]
		{
			"Preview & Actions"
		})]
		public bool ShowRowActions
		{
			// The stored flag counts only in modes that allow row actions.
			get
			{
				return this.ShowRowActionsProperty && this.showRowActions;
			}
			set
			{
				base.ChangeProperty<bool>(ref this.showRowActions, value, new string[]
				{
					"ShowRowActions",
					"ShowEntityIDFieldProperty"
				});
			}
		}

		[PropertyHiddenByValue("ShowPreviewProperty", false, true)]
		[ClientOption]
		[WritableValue]
		[PropertyClassification(10, "Show Preview", new string[]
		{
			"Preview & Actions"
		})]
		public bool ShowPreview
		{
			get
			{
				return this.ShowPreviewProperty && this.showPreview;
			}
			set
			{
				base.ChangeProperty<bool>(ref this.showPreview, value, new string[]
				{
					"ShowPreview",
					"ShowActionsProperty",
					"ShowEntityIDFieldProperty"
				});
			}
		}

		[PropertyHiddenByValue("ShowPreviewProperty", false, true)]
		[PropertyHiddenByValue("ShowPreview", false, true)]
		[ClientOption]
		[WritableValue]
		[PropertyClassification(20, "Preview Display Mode", new string[]
		{
			"Preview & Actions"
		})]
		public PreviewDisplayMode PreviewMode
		{
			// Reports None whenever preview is off, regardless of the stored mode, so dependent
			// checks need not test ShowPreview separately.
			get
			{
				if (!this.ShowPreview)
				{
					return PreviewDisplayMode.None;
				}
				return this.previewMode;
			}
			set
			{
				base.ChangeProperty<PreviewDisplayMode>(ref this.previewMode, value, new string[]
				{
					"PreviewMode",
					"ShowActionsProperty",
					"ShowEntityIDFieldProperty"
				});
			}
		}

		[SelectStringEditor("Fields", SelectStringEditorType.DropdownList, true)]
		[PropertyClassification(30, "Entity ID Field", new string[]
		{
			"Preview & Actions"
		})]
		[PropertyHiddenByValue("ShowEntityIDFieldProperty", true, false)]
		[ClientOption]
		[WritableValue]
		public string EntityIDField
		{
			get
			{
				return this.entityIDField;
			}
			set
			{
				base.ChangeProperty<string>(ref this.entityIDField, value, new string[]
				{
					"EntityIDField"
				});
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(40, "Show Actions in Preview", new string[]
		{
			"Preview & Actions"
		})]
		[PropertyHiddenByValue("ShowActionsProperty", false, true)]
		public bool ShowActions
		{
			get
			{
				return this.ShowActionsProperty && this.showActions;
			}
			set
			{
				base.ChangeProperty<bool>(ref this.showActions, value, new string[]
				{
					"ShowActions"
				});
			}
		}

		[WritableValue]
		[ClientOption]
		[PropertyClassification(10, "Show Row Link", new string[]
		{
			"Row Link"
		})]
		public bool ShowRowLink
		{
			get
			{
				return this.showRowLink;
			}
			set
			{
				base.ChangeProperty<bool>(ref this.showRowLink, value, new string[]
				{
					"ShowRowLink"
				});
			}
		}

		[PropertyClassification(20, "Row Link Type", new string[]
		{
			"Row Link"
		})]
		[ClientOption]
		[PropertyHiddenByValue("ShowRowLink", false, true)]
		[WritableValue]
		public RowLinkType RowLink
		{
			get
			{
				return this.rowLink;
			}
			set
			{
				base.ChangeProperty<RowLinkType>(ref this.rowLink, value, new string[]
				{
					"RowLink"
				});
			}
		}

		[PropertyHidden]
		[ClientOption]
		public virtual string SelectedItemDataNameKey
		{
			// Produces the same string as SelectedItemKey and as the selection pair name in
			// ControlValues and ClientData, because Key is ComponentId.
			get
			{
				return "__selected" + this.ComponentId;
			}
		}

		[ClientOption]
		[WritableValue]
		[RowLinkTextEditor("Fields", false)]
		[PropertyClassification(30, "Link Text", new string[]
		{
			"Row Link"
		})]
		[PropertyHiddenByValue("RowLink", RowLinkType.AddColumn, false)]
		public string LinkText
		{
			get
			{
				return this.linkText;
			}
			set
			{
				base.ChangeProperty<string>(ref this.linkText, value, new string[]
				{
					"LinkText"
				});
			}
		}

		[WritableValue]
		[PropertyClassification(40, "Link URL", new string[]
		{
			"Row Link"
		})]
		[PropertyHiddenByValue("ShowRowLink", false, true)]
		[ClientOption]
		[RowLinkTextEditor("Fields", false)]
		public string LinkUrl
		{
			get
			{
				return this.linkUrl;
			}
			set
			{
				base.ChangeProperty<string>(ref this.linkUrl, value, new string[]
				{
					"LinkUrl"
				});
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyHidden]
		public string AddButtonName
		{
			get
			{
				return this.addButtonName;
			}
			set
			{
				base.ChangeProperty<string>(ref this.addButtonName, value, new string[]
				{
					"AddButtonName"
				});
			}
		}

		[PropertyHidden]
		[ClientOption]
		[WritableValue]
		public string RemoveButtonName
		{
			get
			{
				return this.removeButtonName;
			}
			set
			{
				base.ChangeProperty<string>(ref this.removeButtonName, value, new string[]
				{
					"RemoveButtonName"
				});
			}
		}

		[PropertyClassification(-5, "Css Class", new string[]
		{
			"View"
		})]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		[ClientOption]
		[WritableValue]
		public string CssClass
		{
			get
			{
				return this.cssClass;
			}
			set
			{
				this.cssClass = value;
				base.OnPropertyChanged("CssClass");
			}
		}

		[WritableValue]
		[PropertyHidden]
		public string[] Fields
		{
			get
			{
				return this.fields;
			}
			// Stores the array without notifying anyone or updating columns. Columns receive it on
			// the next Columns read.
			set
			{
				this.fields = value;
			}
		}

		[WritableValue]
		[PropertyHidden]
		public string[] FieldTypes
		{
			get
			{
				return this.fieldTypes;
			}
			set
			{
				this.fieldTypes = value;
			}
		}

		[PropertyHidden]
		public bool ShowRowActionsProperty
		{
			get
			{
				return this.GridMode == GridMode.InfoOnly || this.GridMode == GridMode.SingleSelect || this.GridMode == GridMode.MultipleSelect;
			}
		}

		[PropertyHidden]
		public bool ShowDefaultSelection
		{
			// Reading this has a side effect: outside MultipleSelect it clears the stored
			// select-all flag. Example: SelectAll was on and the mode changes to SingleSelect; the
			// first read clears the flag and returns true.
			get
			{
				if (this.GridMode != GridMode.MultipleSelect)
				{
					this.selectedAll = false;
				}
				return !this.SelectAll && (this.GridMode == GridMode.SingleSelect || this.GridMode == GridMode.MultipleSelect);
			}
		}

		[PropertyHidden]
		public bool ShowSelectedDataName
		{
			get
			{
				// The selected-data name is shown only when default selection is available and
				// turned on.
				return this.ShowDefaultSelection && this.SelectDefaultItems;
			}
		}

		[PropertyHidden]
		public bool ShowSelectAll
		{
			get
			{
				return this.GridMode == GridMode.MultipleSelect;
			}
		}

		[PropertyHidden]
		[ClientOption]
		public bool ShowPreviewProperty
		{
			get
			{
				return this.GridMode == GridMode.InfoOnly || this.GridMode == GridMode.SingleSelect;
			}
		}

		[PropertyHidden]
		public bool ShowEntityIDFieldProperty
		{
			get
			{
				// An entity id is needed when row actions are shown, or when a preview with a real
				// display mode is shown.
				return this.ShowRowActionsProperty && this.ShowRowActions || (this.ShowPreviewProperty && this.ShowPreview && this.PreviewMode != PreviewDisplayMode.None);
			}
		}

		[PropertyHidden]
		public bool ShowActionsProperty
		{
			get
			{
				return this.ShowPreviewProperty && this.ShowPreview && this.PreviewMode != PreviewDisplayMode.None;
			}
		}

		/// <summary>
		/// Consulted by LoadFields and UpdateFieldsAndTypes for member types that are not QuameVex.
		/// With several subscribers, a multicast Func returns only the last subscriber's result.
		/// </summary>
		public event Func<DecisionsType, string> GetDecisionsTypeFullName;

		public event Action UpdateColumns;

		public event Action<List<string>> ColumnsTypeNotFound;

		/// <summary>
		/// Reads the descriptions once per type and caches them until the Type setter or
		/// UpdateRuleDataTrigger clears the cache. On failure the Type is cleared through its
		/// setter and a warning is logged. The method then returns null, which its callers replace
		/// with an empty array.
		/// </summary>
		private DataDescription[] GetDataDescriptionsForType()
		{
			if (this._dataDescriptionForType == null && this.Type != null)
			{
				lock (this.typeLock)
				{
					try
					{
						this._dataDescriptionForType = DataUtilities.GetDataDescriptionsForType(this.Type, DataDescriptionType.Read);
					}
					catch (Exception ex)
					{
						// Clearing the type inside the lock is allowed because the setter's
						// LoadFields returns at once when no type is set.
						this.Type = null;
						new Log("DynamicDataGrid").Warn(ex, "Could not get data descriptions for type");
					}
				}
			}
			return this._dataDescriptionForType;
		}

		/// <summary>
		/// Builds the parallel arrays Fields[i] (member name) and FieldTypes[i] (type name) from
		/// the same members LoadFields turns into columns. Unlike LoadFields, a QuameVex always
		/// gives its SilverlightAssemblyQualifiedName, even for enums, and unresolved members are
		/// dropped without being reported. Example: members Name:string, Tags:list, Ref:unnamed
		/// type give Fields [Name] only.
		/// </summary>
		private void UpdateFieldsAndTypes()
		{
			List<string> fieldNames = new List<string>();
			List<string> fieldTypeNames = new List<string>();
			foreach (DataDescription dataDescription in this.GetDataDescriptionsForType() ?? new DataDescription[0])
			{
				if (!dataDescription.IsList && dataDescription.Type != null)
				{
					QuameVex quameVex = dataDescription.Type as QuameVex;
					string fullTypeName = (quameVex != null) ? quameVex.SilverlightAssemblyQualifiedName : ((this.GetDecisionsTypeFullName != null) ? this.GetDecisionsTypeFullName(dataDescription.Type) : null);
					if (!string.IsNullOrEmpty(fullTypeName))
					{
						fieldNames.Add(dataDescription.Name);
						fieldTypeNames.Add(fullTypeName);
					}
				}
			}
			this.Fields = fieldNames.ToArray();
			this.FieldTypes = fieldTypeNames.ToArray();
		}

		public FormTriggerType[] ProvidedEvents
		{
			// InfoOnly provides no triggers. The select modes and OutputAll provide
			// SelectionChanged. InlineEdit and PropertyGridEdit also provide ValueChanged.
			get
			{
				List<FormTriggerType> list = new List<FormTriggerType>();
				if (this.GridMode != GridMode.InfoOnly)
				{
					list.Add(FormTriggerType.SelectionChanged);
					if (this.GridMode == GridMode.InlineEdit || this.GridMode == GridMode.PropertyGridEdit)
					{
						list.Add(FormTriggerType.ValueChanged);
					}
				}
				return list.ToArray();
			}
		}

		[PropertyHidden]
		public override bool ShowKeyTriggers
		{
			get
			{
				return false;
			}
		}

		[PropertyHidden]
		[ClientOption]
		public string[] OutcomeDataNames
		{
			// Flattens the output names of all scenarios and removes repeats. Example: DataName
			// "Orders" in OutputAll with OutputSelectedItem gives ["Orders", "Orders_Selected"],
			// so the first entry is DataName whenever any scenario exists.
			get
			{
				OutcomeScenarioData[] scenarios = this.OutcomeScenarios;
				if (scenarios == null)
				{
					return null;
				}
				return (from s in scenarios
				select from d in s.OutputData
				select d.Name).ExpandLists<string>().Distinct<string>().ToArray<string>();
			}
		}

		[PropertyHidden]
		[ClientOption]
		[WritableValue]
		public GridColumnInfo[] ColModel { get; set; }

		[PropertyHidden]
		[ClientOption]
		public string[] ColNames
		{
			// Never returns null. A missing column model reads as an empty list.
			get
			{
				GridColumnInfo[] colModel = this.ColModel;
				string[] columnNames;
				if (colModel == null)
				{
					columnNames = null;
				}
				else
				{
					columnNames = (from t in colModel
					select t.ColumnName).ToArray<string>();
				}
				string[] columnNamesOrEmpty;
				if ((columnNamesOrEmpty = columnNames) == null)
				{
					columnNamesOrEmpty = new string[0];
				}
				return columnNamesOrEmpty;
			}
		}

		/// <summary>
		/// Despite its name, this returns true when the column may be edited; GetGridColumnInfo
		/// stores the result as `editable`. A column is editable only when `allowEdit` is true, the
		/// column is not marked read-only, and its type (with Nullable unwrapped) is an enum or one
		/// of the listed primitives, string or DateTime.
		/// </summary>
		private bool IsColumnReadonly(GridColumn column, bool allowEdit)
		{
			string typeName = column.FullTypeName;
			bool isEnum = false;
			try
			{
				Type type = TypeUtilities.FindTypeByFullName(column.FullTypeName, true);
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
			}
			// Each prefix ends with a comma, so only assembly-qualified names match. Example:
			// "System.Int32, mscorlib, ..." is editable, but a bare "System.Int32" is not. A null
			// type name counts as not read-only.
			bool isReadOnly = column.IsReadOnly || (!isEnum && typeName != null && !typeName.StartsWith("System.String,") && !typeName.StartsWith("System.Boolean,") && !typeName.StartsWith("System.Int64,") && !typeName.StartsWith("System.Int32,") && !typeName.StartsWith("System.Int16,") && !typeName.StartsWith("System.Byte,") && !typeName.StartsWith("System.UInt64,") && !typeName.StartsWith("System.UInt32,") && !typeName.StartsWith("System.UInt16,") && !typeName.StartsWith("System.Single,") && !typeName.StartsWith("System.Double,") && !typeName.StartsWith("System.Decimal,") && !typeName.StartsWith("System.DateTime,"));
			return allowEdit && !isReadOnly;
		}

		[PropertyHidden]
		public OutcomeScenarioData[] OutcomeScenarios
		{
			// Describes what each chosen outcome path carries out. InfoOnly, a blank DataName or a
			// missing Type yield null. The value is a list except in SingleSelect.
			get
			{
				if (this.GridMode == GridMode.InfoOnly || string.IsNullOrWhiteSpace(this.DataName) || this.Type == null)
				{
					return null;
				}
				bool isListInput = this.GridMode != GridMode.SingleSelect;
				DataDescription dataDescription = new DataDescription(this.Type, this.DataName, isListInput, false, false);
				List<OutcomeScenarioData> list = new List<OutcomeScenarioData>();
				foreach (string outcomePath in (this.RequiredOnOutputs ?? new string[0]))
				{
					list.Add(new OutcomeScenarioData(outcomePath, new DataDescription[]
					{
						dataDescription
					}));
				}
				// Optional paths get a description that differs only in the fourth constructor
				// argument. Except ensures that a path present in both lists is emitted once, as
				// required.
				dataDescription = new DataDescription(this.Type, this.DataName, isListInput, true, false);
				foreach (string optionalPath in (this.OptionalOnOutputs ?? new string[0]).Except(this.RequiredOnOutputs ?? new string[0]))
				{
					list.Add(new OutcomeScenarioData(optionalPath, new DataDescription[]
					{
						dataDescription
					}));
				}
				// In OutputAll with OutputSelectedItem, every scenario also outputs a single
				// DataName + "_Selected" item. This matches the extra pair that GetValue produces.
				if (this.GridMode == GridMode.OutputAll && this.OutputSelectedItem)
				{
					// Only the items' OutputData is replaced, not the list itself, so changing
					// them inside the foreach is allowed.
					foreach (OutcomeScenarioData outcomeScenarioData in list)
					{
						outcomeScenarioData.OutputData = (outcomeScenarioData.OutputData ?? new DataDescription[0]).Concat(new DataDescription[]
						{
							new DataDescription(this.Type, this.DataName + "_Selected", false, true, false)
						}).ToArray<DataDescription>();
					}
				}
				return list.ToArray();
			}
		}

		[WritableValue]
		[PropertyClassification(15, "Use Form Font", new string[]
		{
			"View"
		})]
		public bool UseFormSurfaceFont
		{
			get
			{
				return this.useFormFont;
			}
			set
			{
				base.ChangeProperty<bool>(ref this.useFormFont, value, new string[]
				{
					"UseFormSurfaceFont",
					"CellLabelAttributes",
					"HeaderLabelAttributes"
				});
			}
		}

		[WritableValue]
		[ClientOption]
		[PropertyHiddenByValue("UseFormSurfaceFont", true, true)]
		[PropertyClassification(20, "Cell Label Attributes", new string[]
		{
			"View"
		})]
		public LabelAttributes CellLabelAttributes
		{
			get
			{
				return base.GetLabelAttributes(this.useFormFont, ref this.cellLabelAttributes);
			}
			set
			{
				// Assigning null stores a default LabelAttributes, not the Arial defaults given in
				// the field initializer.
				if (value == null)
				{
					this.cellLabelAttributes = new LabelAttributes();
				}
				else
				{
					this.cellLabelAttributes = value;
				}
				base.OnPropertyChanged("CellLabelAttributes");
			}
		}

		[PropertyClassification(20, "Header Label Attributes", new string[]
		{
			"View"
		})]
		[WritableValue]
		[PropertyHiddenByValue("UseFormSurfaceFont", true, true)]
		[ClientOption]
		public LabelAttributes HeaderLabelAttributes
		{
			get
			{
				return base.GetLabelAttributes(this.useFormFont, ref this.headerLabelAttributes);
			}
			set
			{
				if (value == null)
				{
					this.headerLabelAttributes = new LabelAttributes();
				}
				else
				{
					this.headerLabelAttributes = value;
				}
				base.OnPropertyChanged("HeaderLabelAttributes");
			}
		}

		[WritableValue]
		[ClientOption]
		[PropertyHiddenByValue("GridMode", GridMode.InlineEdit, false)]
		[PropertyClassification(2, "Edit Cell On Click", new string[]
		{
			"Inline Edit"
		})]
		public bool EditCellOnSingleClick
		{
			get
			{
				return this.editCellOnSingleClick;
			}
			set
			{
				this.editCellOnSingleClick = value;
				base.OnPropertyChanged("EditCellOnSingleClick");
			}
		}

		[PropertyHidden]
		[ClientOption]
		public virtual string[] SyncableDataNames
		{
			get
			{
				// Both the output name and the selected-item name are offered for syncing. Sync
				// itself looks only at DataName.
				return new string[]
				{
					this.DataName,
					this.SelectedItemDataName
				};
			}
		}

		/// <summary>
		/// Acts only when the cached path list is longer than the surface's current names, that is,
		/// after outbound paths were removed.
		/// </summary>
		private void RefreshOutcomePath()
		{
			if (this.Paths.Length <= this.outcomePaths.Length)
			{
				return;
			}
			FormDataProducerHelpers.RefreshOutcomePath(this);
		}

		/// <summary>
		/// The outcome path is ignored: every outcome gets the same data, built by GetValue for the
		/// current mode.
		/// </summary>
		public Dictionary<string, object> ProduceData(string outcomePath)
		{
			return this.GetValue().ToDictionary();
		}

		/// <summary>
		/// Output per mode: SingleSelect gives the first selected object or null; MultipleSelect
		/// gives a typed array of the selection; the edit modes give all rows; OutputAll gives all
		/// rows plus, if enabled, the first selected row under DataName + "_Selected". InfoOnly
		/// adds nothing.
		/// </summary>
		private DataPair[] GetValue()
		{
			List<DataPair> list = new List<DataPair>();
			Array selection;
			switch (this.GridMode)
			{
			case GridMode.SingleSelect:
			{
				Array selectedItems = this.GetSelectedItems();
				list.Add(new DataPair(this.DataName, (selectedItems != null && selectedItems.Length > 0) ? selectedItems.GetValue(0) : null));
				break;
			}
			case GridMode.MultipleSelect:
				list.Add(new DataPair(this.DataName, this.GetSelectedItems()));
				break;
			case GridMode.InlineEdit:
			case GridMode.PropertyGridEdit:
				list.Add(new DataPair(this.DataName, this.GetItemsSource()));
				break;
			case GridMode.OutputAll:
				selection = this.GetSelectedItems();
				list.Add(new DataPair(this.DataName, this.GetItemsSource()));
				if (this.OutputSelectedItem)
				{
					list.Add(new DataPair(this.OutputAllSelectedItemDataName(), (selection != null && selection.Length > 0) ? selection.GetValue(0) : null));
				}
				break;
			}
			return list.ToArray();
		}

		public object ConsumeDataReturnValue { get; set; }

		/// <summary>
		/// Replaces the rows with the list found under InputDataName; a missing or non-enumerable
		/// value empties the grid. Unless SelectAll is set, the selection comes from
		/// SelectedItemDataName. Any events from applying that selection are kept for GetEvent, so
		/// the start-up event reflects this first load.
		/// </summary>
		public void ConsumeData(IDictionary<string, object> data)
		{
			// `data` is null-checked before the lookup, and any value that is not an object
			// sequence becomes an empty array.
			IEnumerable<object> enumerable = ((data != null && !string.IsNullOrWhiteSpace(this.InputDataName) && data.ContainsKey(this.InputDataName)) ? (data[this.InputDataName] as IEnumerable<object>) : null) ?? new object[0];
			if (enumerable != null)
			{
				this.ApplyDefaultSortingAndSetRows(enumerable);
			}
			if (!this.SelectAll && data != null && !string.IsNullOrWhiteSpace(this.SelectedItemDataName) && data.ContainsKey(this.SelectedItemDataName))
			{
				// MultipleSelect takes the value as a collection, while SingleSelect wraps the
				// single value. In other modes the earlier SelectedRowsData is kept.
				if (this.GridMode == GridMode.MultipleSelect)
				{
					this.SelectedRowsData = (data[this.SelectedItemDataName] as IEnumerable);
				}
				else if (this.GridMode == GridMode.SingleSelect)
				{
					this.SelectedRowsData = new object[]
					{
						data[this.SelectedItemDataName]
					};
				}
			}
			IDecisionsControlServerEvent[] result = this.SelectRows(this.SelectedRowsData);
			if (result.Any<IDecisionsControlServerEvent>())
			{
				this.startupEvent = new ControlValueChangedEventArgs(this, result);
			}
		}

		private bool IsWritable
		{
			get
			{
				// Computed once from the native type of Type on first use. The cached value is
				// kept from then on.
				if (this.isWritable == null)
				{
					this.isWritable = new bool?(this.Type != null && WritableHelper.IsWritable(this.Type.GetNativeType()));
				}
				return this.isWritable.Value;
			}
		}

		/// <summary>
		/// Used only in the edit modes, so that edits change copies instead of the caller's
		/// objects. A null sequence gives an empty list.
		/// </summary>
		private IEnumerable CloneItems(IEnumerable rows)
		{
			List<object> list = new List<object>();
			foreach (object item in (rows ?? new object[0]))
			{
				list.Add(this.CloneItem(item));
			}
			return list;
		}

		private object CloneItem(object item)
		{
			// Objects of non-writable types are returned as the same reference, so edits to them
			// change the original.
			if (this.IsWritable)
			{
				return WritableHelper.Clone<object>(item, false);
			}
			return item;
		}

		/// <summary>
		/// Builds a multi-key sort from the sortable columns whose OrderBy is not None, in column
		/// order. Example: Name ascending, then Date descending gives
		/// OrderBy(Name).ThenByDescending(Date). Without such columns the rows keep their incoming
		/// order.
		/// </summary>
		private void ApplyDefaultSortingAndSetRows(IEnumerable<object> rows)
		{
			IOrderedEnumerable<object> orderedEnumerable = null;
			IEnumerable<GridColumn> sortColumns = this.Columns?.Where((GridColumn t) => t.CanSort && t.OrderBy != SortOrder.None) ?? new GridColumn[0];
			foreach (var item in sortColumns.Select((GridColumn value, int index) => new { value, index }))
			{
				// Copied to a local inside the loop so that each sort lambda keeps its own field
				// name, not the last one.
				string fieldName = item.value.FieldName;
				if (item.index == 0)
				{
					if (item.value.OrderBy == SortOrder.Ascending)
					{
						orderedEnumerable = rows.OrderBy((object t) => this.OrderByKeySelector(t, fieldName));
					}
					else
					{
						orderedEnumerable = rows.OrderByDescending((object t) => this.OrderByKeySelector(t, fieldName));
					}
				}
				else if (item.value.OrderBy == SortOrder.Ascending)
				{
					orderedEnumerable = orderedEnumerable.ThenBy((object t) => this.OrderByKeySelector(t, fieldName));
				}
				else
				{
					orderedEnumerable = orderedEnumerable.ThenByDescending((object t) => this.OrderByKeySelector(t, fieldName));
				}
			}
			// The sort is deferred and runs only when SetRows enumerates the rows.
			IEnumerable<object> sortedRows = orderedEnumerable;
			this.SetRows(sortedRows ?? rows);
		}

		private object OrderByKeySelector(object row, string fieldName)
		{
			return DataUtilities.GetValue(row, fieldName, false, true);
		}

		/// <summary>
		/// Applies a selection to the row store and reports what changed. With nothing to select,
		/// the first row is picked in SingleSelect with AutoSelectFirstRow and in InlineEdit,
		/// PropertyGridEdit and OutputAll. If the store reports a change, a DataChangedServerEvent
		/// (not in InlineEdit) and a SelectionChangedServerEvent are returned. Otherwise the array
		/// is empty.
		/// </summary>
		private IDecisionsControlServerEvent[] SelectRows(IEnumerable selectedRowsData)
		{
			if (selectedRowsData == null || selectedRowsData.Cast<object>().Count<object>() == 0)
			{
				// Example: in OutputAll with three rows and no requested selection, the first
				// row's source object becomes the selection. In MultipleSelect nothing is
				// selected.
				if (this.data.ItemsSource.Count > 0 && ((this.gridMode == GridMode.SingleSelect && this.AutoSelectFirstRow) || (this.gridMode != GridMode.SingleSelect && this.gridMode != GridMode.MultipleSelect && this.gridMode != GridMode.InfoOnly)))
				{
					selectedRowsData = new object[]
					{
						this.data.ItemsSource.First<Tuple<string, ReportRow, object>>().Item3
					};
				}
			}
			List<IDecisionsControlServerEvent> list = new List<IDecisionsControlServerEvent>();
			if (selectedRowsData != null && this.data.SetSelected(selectedRowsData))
			{
				if (this.gridMode != GridMode.InlineEdit)
				{
					list.Add(new DataChangedServerEvent(new DataPair[]
					{
						new DataPair(this.DataName, this.GetValue())
					}));
				}
				list.Add(new SelectionChangedServerEvent());
			}
			return list.ToArray();
		}

		/// <summary>
		/// Replaces all rows. Edit modes clone the input first. Each row gets a new GUID id and a
		/// zero-based RowId, so row ids are regenerated on every call. The store's SetItems result
		/// is returned; the ServerData setter uses it to decide whether to announce changed rows.
		/// </summary>
		private bool SetRows(IEnumerable inputRows)
		{
			IEnumerable rows = (this.GridMode == GridMode.InlineEdit || this.GridMode == GridMode.PropertyGridEdit) ? this.CloneItems(inputRows) : inputRows;
			int rowIndex = 0;
			List<Tuple<string, ReportRow, object>> list = new List<Tuple<string, ReportRow, object>>();
			if (rows != null)
			{
				IEnumerator rowEnumerator = rows.GetEnumerator();
				{
					while (rowEnumerator.MoveNext())
					{
						object data = rowEnumerator.Current;
						Tuple<string, ReportRow, object> tuple = this.BuildNewRowData(data);
						tuple.Item2.RowId = rowIndex;
						list.Add(tuple);
						rowIndex++;
					}
				}
			}
			return this.data.SetItems(list.ToArray());
		}

		private IEnumerable<DataDescription> GetDatadescriptions()
		{
			return DataUtilities.GetDataDescriptionsForType(this.Type, DataDescriptionType.Read);
		}

		/// <summary>
		/// Appends straight to ItemsSource instead of replacing items. A given id is kept, which is
		/// how restored state and client-created rows keep their ids. A new GUID is used otherwise.
		/// </summary>
		private void FillRow(object obj, ReportRow row, string id = null)
		{
			Tuple<string, ReportRow, object> item = new Tuple<string, ReportRow, object>(id ?? Guid.NewGuid().ToString(), row, obj);
			this.BuildRowData(item);
			this.data.ItemsSource.Add(item);
		}

		/// <summary>
		/// Keeps the row's id but rebuilds its ReportRow from the new object. The id generated
		/// inside BuildNewRowData is thrown away. An unknown id changes nothing.
		/// </summary>
		private void UpdateRow(string id, object obj)
		{
			int index = this.data.ItemsSource.FindIndex((Tuple<string, ReportRow, object> t) => t.Item1 == id);
			if (index > -1)
			{
				Tuple<string, ReportRow, object> tuple = this.BuildNewRowData(obj);
				this.data.ItemsSource[index] = new Tuple<string, ReportRow, object>(id, tuple.Item2, tuple.Item3);
			}
		}

		private Tuple<string, ReportRow, object> BuildNewRowData(object obj)
		{
			Tuple<string, ReportRow, object> tuple = new Tuple<string, ReportRow, object>(Guid.NewGuid().ToString(), new ReportRow(), obj);
			this.BuildRowData(tuple);
			return tuple;
		}

		/// <summary>
		/// Fills the ReportRow with one pair per column named "{FieldName}_{index}". These names
		/// match the column names from GetJqGridColumns. Enums become their text, and DateTime
		/// values are formatted with the column's format. The first value per field name is also
		/// collected for merging into the row link. Example: two columns both on Name give pairs
		/// "Name_0" and "Name_1", and the merge key Name holds the first value.
		/// </summary>
		private void BuildRowData(Tuple<string, ReportRow, object> rowdata)
		{
			object rowObject = rowdata.Item3;
			ReportRow reportRow = rowdata.Item2;
			List<DataPair> list = new List<DataPair>();
			Dictionary<string, object> mergeValues = new Dictionary<string, object>();
			for (int i = 0; i < this.Columns.Length; i++)
			{
				GridColumn gridColumn = this.Columns[i];
				DataPair dataPair = new DataPair();
				dataPair.Name = string.Format("{0}_{1}", gridColumn.FieldName, i);
				dataPair.OutputValue = DataUtilities.GetValue(rowObject, gridColumn.FieldName, false, false);
				if (dataPair.OutputValue != null && dataPair.OutputValue.GetType().IsEnum)
				{
					dataPair.OutputValue = dataPair.OutputValue.ToString();
				}
				if (dataPair.OutputValue is DateTime dateTime)
				{
					// The "Other" format uses the column's custom pattern. Any other format comes
					// from CultureHelper for the surface culture.
					string format = (gridColumn.DateTimeFormat == DateTimeFormat.Other) ? gridColumn.CustomDateFormat : CultureHelper.GetDateTimeFormat(gridColumn.DateTimeFormat, this.CurrentCulture);
					dataPair.OutputValue = dateTime.ToString(format);
				}
				list.Add(dataPair);
				if (!string.IsNullOrWhiteSpace(gridColumn.FieldName) && !mergeValues.ContainsKey(gridColumn.FieldName))
				{
					mergeValues.Add(gridColumn.FieldName, dataPair.OutputValue);
				}
			}
			if (this.ShowRowLink)
			{
				DataPair rowLinkPair = new DataPair();
				rowLinkPair.Name = "__RowLink";
				// LinkUrl is merged with the row's column values, converted to ASCII text and
				// trimmed. A blank result is sent as null.
				string rowLinkUrl = MergeDataUtility.GetRawMergedString(this.LinkUrl, mergeValues, true, null, true);
				rowLinkUrl = StringUtils.GetAsciiText(rowLinkUrl, false, true, true);
				if (!string.IsNullOrEmpty(rowLinkUrl))
				{
					rowLinkUrl = rowLinkUrl.Trim();
				}
				if (string.IsNullOrWhiteSpace(rowLinkUrl))
				{
					rowLinkPair.OutputValue = null;
				}
				else
				{
					rowLinkPair.OutputValue = rowLinkUrl;
				}
				list.Add(rowLinkPair);
			}
			reportRow.Data = list.ToArray();
			// Entity actions are attached only when an id field is chosen and the type is a
			// QuameVex. The id value is turned into text with string.Format.
			if (!string.IsNullOrWhiteSpace(this.EntityIDField) && this.Type is QuameVex)
			{
				EntityReportAction entityReportAction = new EntityReportAction();
				entityReportAction.EntityID = string.Format("{0}", DataUtilities.GetValue(rowObject, this.EntityIDField, false, true));
				entityReportAction.EntityTypeName = (this.Type as QuameVex).FullName;
				reportRow.EntityActions = new EntityReportAction[]
				{
					entityReportAction
				};
			}
		}

		public DataDescription[] InputData
		{
			// Declares the input list under InputDataName. When default selection is on, it also
			// declares the selected item(s), as a list only in MultipleSelect.
			get
			{
				List<DataDescription> list = new List<DataDescription>();
				if (this.Type != null && !string.IsNullOrWhiteSpace(this.InputDataName))
				{
					list.Add(new DataDescription(this.Type, this.InputDataName, true, false, false));
				}
				if (this.Type != null && !this.SelectAll && this.SelectDefaultItems && !string.IsNullOrWhiteSpace(this.SelectedItemDataName))
				{
					list.Add(new DataDescription(this.Type, this.SelectedItemDataName, this.GridMode == GridMode.MultipleSelect, false, false));
				}
				return list.ToArray();
			}
		}

		/// <summary>
		/// Collects the base issues plus this grid's rules. All of them are fatal except the
		/// row-link placement warning.
		/// </summary>
		public override ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> list = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
			if (this.GridMode != GridMode.InfoOnly && string.IsNullOrEmpty(this.DataName))
			{
				list.Add(new ValidationIssue(this, "DataName must be specified", "", BreakLevel.Fatal, "DataName"));
			}
			if (this.GridMode != GridMode.InfoOnly && !string.IsNullOrEmpty(this.DataName) && this.DataName.Contains("\\"))
			{
				list.Add(new ValidationIssue(this, "DataName should not contain '\\'", "", BreakLevel.Fatal, "DataName"));
			}
			if (string.IsNullOrEmpty(this.InputDataName))
			{
				list.Add(new ValidationIssue(this, "Input Data Name must be specified", "", BreakLevel.Fatal, "InputDataName"));
			}
			if (!string.IsNullOrEmpty(this.InputDataName) && this.InputDataName.Contains("\\"))
			{
				list.Add(new ValidationIssue(this, "Input Data Name should not contain '\\'", "", BreakLevel.Fatal, "InputDataName"));
			}
			// Types derived from AbstractFolderEntity need an entity id field whenever actions or
			// a preview are shown.
			if (this.Type != null && (this.ShowActions || (this.ShowPreview && this.PreviewMode != PreviewDisplayMode.None)) && this.Type is QuameVex && typeof(AbstractFolderEntity).IsAssignableFrom(TypeUtilities.FindTypeByFullName((this.Type as QuameVex).FullName, true)) && string.IsNullOrEmpty(this.EntityIDField))
			{
				list.Add(new ValidationIssue(this, "Select the entity ID field for the selected type.", null, BreakLevel.Fatal, "EntityIDField"));
			}
			if (this.PickType == PickTypes.PickType && this.Type == null)
			{
				list.Add(new ValidationIssue(this, "Type must be specified.", "", BreakLevel.Fatal, "Type"));
			}
			if (this.Type != null && this.Type.GetNativeType().IsSimpleType())
			{
				list.Add(new ValidationIssue(this, "Data Grid Control can only be used for Complex Types.", "", BreakLevel.Fatal, "Type"));
			}
			if (this.ShowPreview && this.PreviewMode != PreviewDisplayMode.None && this.Type != null && !typeof(IPlatformEntity).IsAssignableFrom(this.Type.GetNativeType()))
			{
				list.Add(new ValidationIssue(this, "'" + this.Type.GetSimpleTypeName() + "' type does not support preview.", "", BreakLevel.Fatal, "ShowPreview"));
			}
			// LinkUrl may contain HTML. It passes if it contains "name=" or still has visible text
			// once the HTML is converted to ASCII.
			if (this.ShowRowLink && (string.IsNullOrWhiteSpace(this.LinkUrl) || (!this.LinkUrl.Contains("name=") && string.IsNullOrWhiteSpace(this.LinkUrl.HtmlToAscii()))))
			{
				list.Add(new ValidationIssue(this, "Link URL cant be empty if Show Row Link is checked", null, BreakLevel.Fatal, "LinkUrl"));
			}
			// Modes other than InfoOnly must have outcome paths, and at least one of them must be
			// marked required or optional.
			if (this.GridMode != GridMode.InfoOnly)
			{
				if (this.OutcomePaths.IsEmpty())
				{
					list.Add(new ValidationIssue(this.OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "OutcomePathsWithOutcomeType"));
				}
				else if (this.RequiredOnOutputs.IsEmpty() && this.OptionalOnOutputs.IsEmpty())
				{
					list.Add(new ValidationIssue(this.RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null, BreakLevel.Fatal, "OutcomePathsWithOutcomeType"));
				}
			}
			if (this.ShowRowLink && this.RowLink != RowLinkType.AddColumn && this.GridMode == GridMode.InlineEdit)
			{
				list.Add(new ValidationIssue(this, "Row links cannot be added to existing column in inline editing mode.", string.Empty, BreakLevel.Warning, "RowLink"));
			}
			// Each default grouping field must be the FieldName of a configured column. Example:
			// grouping [Region, Owner] with only a Region column reports "Owner columns are not
			// present in columns list."
			if (this.DefaultGroupingColumns != null)
			{
				List<string> missingGroupingFields = new List<string>();
				DefaultGroupingColumn[] defaultGroupingColumns = this.DefaultGroupingColumns;
				for (int i = 0; i < defaultGroupingColumns.Length; i++)
				{
					DefaultGroupingColumn group = defaultGroupingColumns[i];
					if (!this.columns.Any((GridColumn t) => t.FieldName == group.DefaultGroupingField))
					{
						missingGroupingFields.Add(group.DefaultGroupingField);
					}
				}
				if (missingGroupingFields.Any<string>())
				{
					list.Add(new ValidationIssue(this.DefaultGroupingColumns, string.Format("{0} columns are not present in columns list.", string.Join(", ", missingGroupingFields)), null, BreakLevel.Fatal, "DefaultGroupingColumns"));
				}
			}
			return list.ToArray();
		}

		[PropertyHidden]
		public List<SilverDynamicDataGridAddButton> DataGridAddButtonsList
		{
			get
			{
				// Created on demand, so the getter never returns null.
				if (this.dataGridAddButtonsList == null)
				{
					this.dataGridAddButtonsList = new List<SilverDynamicDataGridAddButton>();
				}
				return this.dataGridAddButtonsList;
			}
			set
			{
				this.dataGridAddButtonsList = value;
			}
		}

		[WritableValue]
		[PropertyClassification(0, "Add Button", new string[]
		{
			"Input Data"
		})]
		[SelectStringEditor("AddButtonsList", SelectStringEditorType.DropdownList, true)]
		[PropertyHiddenByValue("GridMode", GridMode.InfoOnly, true)]
		public string AddButton
		{
			get
			{
				return this.addButton;
			}
			// Mirrored into AddButtonName, which is marked ClientOption and so reaches the client.
			set
			{
				this.addButton = value;
				this.AddButtonName = value;
				base.OnPropertyChanged("AddButton");
			}
		}

		/// <summary>
		/// Refills the cached list from the surface's add-button children on every call and returns
		/// their component names. Without a surface the list stays empty.
		/// </summary>
		private string[] GetAllAddButtons()
		{
			if (this.DataGridAddButtonsList != null)
			{
				this.DataGridAddButtonsList.Clear();
				if (this.Surface != null)
				{
					this.DataGridAddButtonsList.AddRange(this.Surface.FilterChildren<SilverDynamicDataGridAddButton>());
				}
				return (from d in this.DataGridAddButtonsList
				select d.ComponentName).ToArray<string>();
			}
			return null;
		}

		[PropertyHidden(true)]
		public string[] AddButtonsList
		{
			get
			{
				return this.GetAllAddButtons();
			}
		}

		[PropertyHidden]
		public List<SilverDynamicDataGridRemoveButton> DataGridRemoveButtonsList
		{
			get
			{
				if (this.dataGridRemoveButtonsList == null)
				{
					this.dataGridRemoveButtonsList = new List<SilverDynamicDataGridRemoveButton>();
				}
				return this.dataGridRemoveButtonsList;
			}
			set
			{
				this.dataGridRemoveButtonsList = value;
			}
		}

		public event ControlValueChangedEventHandler ValueChanged;

		[PropertyClassification(0, "Remove Button", new string[]
		{
			"Input Data"
		})]
		[WritableValue]
		[PropertyHiddenByValue("GridMode", GridMode.InfoOnly, true)]
		[SelectStringEditor("RemoveButtonsList", SelectStringEditorType.DropdownList, true)]
		public string RemoveButton
		{
			get
			{
				return this.removeButton;
			}
			// Mirrored into RemoveButtonName, which is marked ClientOption and so reaches the
			// client.
			set
			{
				this.removeButton = value;
				this.RemoveButtonName = value;
				base.OnPropertyChanged("RemoveButton");
			}
		}

		/// <summary>
		/// Like GetAllAddButtons, but for remove buttons on the surface.
		/// </summary>
		private string[] GetAllRemoveButtons()
		{
			if (this.DataGridRemoveButtonsList != null)
			{
				this.DataGridRemoveButtonsList.Clear();
				if (this.Surface != null)
				{
					this.DataGridRemoveButtonsList.AddRange(this.Surface.FilterChildren<SilverDynamicDataGridRemoveButton>());
				}
				return (from d in this.DataGridRemoveButtonsList
				select d.ComponentName).ToArray<string>();
			}
			return null;
		}

		[PropertyHidden(true)]
		public string[] RemoveButtonsList
		{
			get
			{
				return this.GetAllRemoveButtons();
			}
		}

		/// <summary>
		/// Returns an editing context for one row. An unknown rowId switches to add mode with a new
		/// instance of Type, which needs a parameterless constructor. The context exposes only the
		/// column fields. When the edit is saved, the row is added or replaced and the grid's
		/// ControlValues are pushed to the form session. Other edit results change nothing.
		/// </summary>
		public IContextProvider GetAddEditRowContext(string formSessionId, string rowId)
		{
			object rowObject = this.data.GetObjectById(rowId);
			bool isAddMode = false;
			if (rowObject == null)
			{
				rowObject = Activator.CreateInstance(TypeUtilities.FindTypeByFullName(this.Type.GetTypeName(), true));
				isAddMode = true;
			}
			object editedRowObject = rowObject;
			GridColumn[] columns = this.Columns;
			FilteredContextProvider contextProviderForReportRow = this.GetContextProviderForReportRow(editedRowObject, (columns != null) ? (from s in columns
			select s.FieldName).ToArray<string>() : null);
			((IContextProvider)contextProviderForReportRow).AfterEditComplete += delegate(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
			{
				// The saved object is the wrapped reflection target when there is one; otherwise
				// it is the object the context was built for, for example a DynamicObject.
				if (args.Result == EditCompleteType.Saved)
				{
					object target = ((sender as FilteredContextProvider).WrappedContext as ReflectionContextProvider)?.Target ?? editedRowObject;
					// Added rows get a new GUID id. Edited rows keep their id and their ReportRow
					// instance, which BuildRowData then refills.
					if (isAddMode)
					{
						ReportRow row = new ReportRow();
						Tuple<string, ReportRow, object> item = new Tuple<string, ReportRow, object>(Guid.NewGuid().ToString(), row, target);
						this.BuildRowData(item);
						this.data.ItemsSource.Add(item);
					}
					else
					{
						int index = this.data.ItemsSource.FindIndex((Tuple<string, ReportRow, object> s) => s.Item1 == rowId);
						Tuple<string, ReportRow, object> tuple = this.data.ItemsSource.FirstOrDefault((Tuple<string, ReportRow, object> s) => s.Item1 == rowId);
						Tuple<string, ReportRow, object> item = new Tuple<string, ReportRow, object>(tuple.Item1, tuple.Item2, target);
						this.BuildRowData(item);
						this.data.ItemsSource[index] = item;
					}
					// ControlValues carries every row and the selected ids, so the client can
					// redraw the whole grid after the edit.
					NewFormDataEvent newFormDataEvent = new NewFormDataEvent
					{
						Data = this.ControlValues,
						SurfaceId = this.SurfaceId,
						ParentComponentId = this.ParentComponentId
					};
					ClientEventsService.SendEvent(formSessionId, new DranoFenControlEventsHolder(formSessionId, new DecisionsFormInfoServerEvent[]
					{
						newFormDataEvent
					}));
				}
			};
			return contextProviderForReportRow;
		}

		/// <summary>
		/// Wraps the object in a reflection or dynamic-object context and filters it. Paths deeper
		/// than the root level (0 for normal objects, 1 for DynamicObject) are allowed only if
		/// their last segment is a column field name. Example: for a normal object, ["Name"] passes
		/// only when Name is a column, and an empty path always passes.
		/// </summary>
		private FilteredContextProvider GetContextProviderForReportRow(object obj, string[] selectedColumns)
		{
			IContextProvider contextProvider;
			if (!(obj is DynamicObject))
			{
				ReflectionContextProvider reflectionContextProvider = new ReflectionContextProvider(obj);
				contextProvider = reflectionContextProvider;
			}
			else
			{
				DynamicObjectContextProvider dynamicObjectContextProvider = new DynamicObjectContextProvider((DynamicObject)obj);
				contextProvider = dynamicObjectContextProvider;
			}
			IContextProvider wrappedContext = contextProvider;
			return new FilteredContextProvider(delegate(IContextProvider pro, string[] path)
			{
				bool result = true;
				if (path.Length > ((obj is DynamicObject) ? 1 : 0))
				{
					result = (selectedColumns ?? new string[0]).Contains(path[path.Length - 1]);
				}
				return result;
			}, wrappedContext, true);
		}

		/// <summary>
		/// Applies a client selection given as row ids. Ids starting with "new___row__" that are
		/// not stored yet become new default rows under that exact id. The selection is then set to
		/// exactly these ids, and SelectedRowsData becomes a deferred projection of the store's
		/// selected items.
		/// </summary>
		public void SetData(string[] data)
		{
			foreach (string rowId in data ?? new string[0])
			{
				if (rowId.StartsWith("new___row__") && !this.data.ItemsSource.Any((Tuple<string, ReportRow, object> s) => s.Item1 == rowId))
				{
					object newRowObject = null;
					newRowObject = Activator.CreateInstance(TypeUtilities.FindTypeByFullName(this.Type.GetTypeName(), true));
					ReportRow row = new ReportRow();
					this.FillRow(newRowObject, row, rowId);
				}
			}
			this.data.SetSelectedByKey(data);
			this.SelectedRowsData = from s in this.data.SelectedItems
			select s.Item3;
		}

		/// <summary>
		/// Sends each row as its id paired with its ReportRow. The source objects stay on the
		/// server.
		/// </summary>
		public DataPair[] GetData()
		{
			return this.data.ItemsSource?.Select((Tuple<string, ReportRow, object> s) => new DataPair(s.Item1, s.Item2)).ToArray<DataPair>() ?? new DataPair[0];
		}

		public string[] GetSelectedItemIds()
		{
			List<Tuple<string, ReportRow, object>> selectedItems = this.data.SelectedItems;
			if (selectedItems == null)
			{
				return null;
			}
			return (from s in selectedItems
			select s.Item1).ToArray<string>();
		}

		/// <summary>
		/// Converts the selected source objects into an array typed to Type. No selection list
		/// means null is passed on to ToTypedArray.
		/// </summary>
		public Array GetSelectedItems()
		{
			List<Tuple<string, ReportRow, object>> selectedItems = this.data.SelectedItems;
			List<object> list;
			if (selectedItems == null)
			{
				list = null;
			}
			else
			{
				list = (from s in selectedItems
				select s.Item3).ToList<object>();
			}
			return this.GetConvertedValues(list);
		}

		public object GetItemsSource()
		{
			// All rows, converted the same way as the selection.
			return this.GetConvertedValues((from s in this.data.ItemsSource
			select s.Item3).ToList<object>());
		}

		private Array GetConvertedValues(List<object> data)
		{
			return TypeUtilities.ToTypedArray(data, this.Type);
		}

		public string SelectedItemKey
		{
			get
			{
				return "__selected" + this.Key;
			}
		}

		public string Key
		{
			get
			{
				return this.ComponentId;
			}
		}

		public string DataNameKey
		{
			get
			{
				return this.InputDataName;
			}
		}

		[PropertyHidden]
		public override DataPair[] ControlValues
		{
			get
			{
				// Same two pairs as the ClientData getter: rows keyed by ComponentId and selected
				// ids keyed by "__selected" + ComponentId.
				return new List<DataPair>
				{
					new DataPair(this.ComponentId, this.GetData()),
					new DataPair("__selected" + this.ComponentId, this.GetSelectedItemIds())
				}.ToArray();
			}
		}

		/// <summary>
		/// Reads values posted under DataName. Outside InfoOnly, the value there is an object[] of
		/// row ids to select. Inline edits come under DataName + "__inline_edit_info" as pairs of
		/// row id and an object[] of field edits. Each entry is applied through EditRow.
		/// </summary>
		public override void SetControlValue(FormDataDictionary dataDictionary)
		{
			if (dataDictionary == null || dataDictionary.Count == 0)
			{
				return;
			}
			if (!string.IsNullOrEmpty(this.DataName))
			{
				if (this.GridMode != GridMode.InfoOnly)
				{
					object selectedValue = dataDictionary[this.DataName];
					if (selectedValue != null)
					{
						IEnumerable<string> selectedIds = ((object[])selectedValue)?.Cast<string>();
						this.SetData((selectedIds != null) ? selectedIds.ToArray<string>() : null);
					}
				}
				object inlineEditInfo = dataDictionary[this.DataName + "__inline_edit_info"];
				if (inlineEditInfo != null)
				{
					IEnumerable<DataPair> rowEdits = ((object[])inlineEditInfo)?.Cast<DataPair>();
					foreach (DataPair dataPair in rowEdits)
					{
						IEnumerable<DataPair> editInfos = ((object[])dataPair.OutputValue)?.Cast<DataPair>();
						this.EditRow(dataPair.Name, editInfos);
					}
				}
			}
		}

		/// <summary>
		/// Applies text edits from the client to a clone of one row. The first segment of each edit
		/// name, split on "--", is the field name. Blank text gives a default instance only for
		/// non-nullable members that cannot be null, and null otherwise. Enums are parsed ignoring
		/// case, DateTime uses the column's format, and everything else goes through
		/// Convert.ChangeType. Example: "Quantity--1" with "5" on an Int32 member sets Quantity to
		/// 5.
		/// </summary>
		private void EditRow(string rowId, IEnumerable<DataPair> editInfos)
		{
			object target = this.CloneItem(this.data.GetObjectById(rowId));
			foreach (DataPair dataPair in editInfos)
			{
				string[] sp = dataPair.Name.Split(new string[]
				{
					"--"
				}, StringSplitOptions.RemoveEmptyEntries);
				GridColumn col = this.Columns.FirstOrDefault((GridColumn s) => s.FieldName == sp[0]);
				DataDescription dataDescription = DataUtilities.GetDataDescriptionsForType(this.Type, DataDescriptionType.Read).FirstOrDefault((DataDescription s) => s.Name == col.FieldName);
				Type type = TypeUtilities.FindTypeByFullName(dataDescription.Type.Descriptor, true);
				object newValue = null;
				string valueText = dataPair.OutputValue as string;
				if (string.IsNullOrWhiteSpace(valueText))
				{
					if (!type.IsNullable() && !dataDescription.CanBeNull)
					{
						newValue = DataUtilities.CreateInstance(dataDescription.Type, dataDescription.IsList);
					}
				}
				else if (type.BaseType != null && type.BaseType.FullName == typeof(Enum).ToString())
				{
					newValue = Enum.Parse(type, valueText, true);
				}
				else if (type == typeof(DateTime) || type == typeof(DateTime?))
				{
					// Columns not flagged IsDateTime are parsed with the ShortDateTime pattern of
					// the surface culture.
					DateTimeFormat dateTimeFormat = col.IsDateTime ? col.DateTimeFormat : DateTimeFormat.ShortDateTime;
					string format = (dateTimeFormat == DateTimeFormat.Other) ? col.CustomDateFormat : CultureHelper.GetDateTimeFormat(dateTimeFormat, this.CurrentCulture);
					newValue = DateTime.ParseExact(valueText, format, null);
				}
				else
				{
					newValue = Convert.ChangeType(dataPair.OutputValue, type);
				}
				DataUtilities.SetValue(this.Type, dataDescription.IsList, target, col.FieldName, newValue);
			}
			// The edited clone replaces the row under the same id, so the ReportRow cells are
			// rebuilt from the new values.
			this.UpdateRow(rowId, target);
		}

		/// <summary>
		/// Builds the client column model just before the surface is serialized. Preview is
		/// switched off for types that are not IPlatformEntity, because those cannot be previewed.
		/// </summary>
		public void BeforeSerializing()
		{
			this.ColModel = this.GetJqGridColumns();
			if (this.ShowPreview && this.Type != null && !typeof(IPlatformEntity).IsAssignableFrom(this.Type.GetNativeType()))
			{
				this.previewMode = PreviewDisplayMode.None;
			}
		}

		/// <summary>
		/// Clearing the input name empties the rows. Clearing the selected name empties the
		/// selection.
		/// </summary>
		public override void ResetControlValues(string[] dataNames)
		{
			if (dataNames.Any((string dn) => dn == this.InputDataName))
			{
				this.SetRows(new object[0]);
			}
			if (dataNames.Any((string dn) => dn == this.SelectedItemDataName))
			{
				this.data.SetSelected(new object[0]);
			}
		}

		[PropertyHidden]
		public IDictionary<string, object> ServerData
		{
			get
			{
				return this.GetValue().ToDictionary();
			}
			// Incoming rows under InputDataName replace the grid and the previous selection is
			// re-applied by object. An explicit value under SelectedItemDataName then overrides
			// it. SelectRows and a change in rows turn into events, raised together through
			// ValueChanged.
			set
			{
				if (value == null)
				{
					return;
				}
				bool rowsChanged = false;
				List<IDecisionsControlServerEvent> list = new List<IDecisionsControlServerEvent>();
				if (value.ContainsKey(this.InputDataName))
				{
					// A value that is not an object[] becomes null, and SetRows then empties the
					// grid.
					rowsChanged = this.SetRows(value[this.InputDataName] as object[]);
					this.data.SetSelected(this.SelectedRowsData);
					this.SelectedRowsData = from s in this.data.SelectedItems
					select s.Item3;
				}
				if (value.ContainsKey(this.SelectedItemDataName))
				{
					object selectedValue = value[this.SelectedItemDataName];
					if (selectedValue != null)
					{
						// Enumerable values are taken as an array, and single values are wrapped
						// as a one-item selection.
						if (selectedValue is IEnumerable)
						{
							this.SelectedRowsData = (selectedValue as object[]);
						}
						else
						{
							this.SelectedRowsData = new object[]
							{
								selectedValue
							};
						}
					}
				}
				list.AddRange(this.SelectRows(this.SelectedRowsData));
				if (rowsChanged)
				{
					// Changed rows are announced with the store's Items under the input name.
					list.Add(new DataChangedServerEvent(new DataPair[]
					{
						new DataPair(this.InputDataName, this.data.Items)
					}));
				}
				if (list.Any((IDecisionsControlServerEvent ev) => ev != null) && this.ValueChanged != null)
				{
					this.ValueChanged(this, new ControlValueChangedEventArgs(this, list.ToArray()));
				}
			}
		}

		[PropertyHidden]
		public DataPair[] ClientData
		{
			get
			{
				return new List<DataPair>
				{
					new DataPair(this.ComponentId, this.GetData()),
					new DataPair("__selected" + this.ComponentId, this.GetSelectedItemIds())
				}.ToArray();
			}
			// Applies three kinds of client changes in order: a selection pair named ComponentId +
			// "_selected", removed row ids under "removedRows_" + ComponentId, and inline edits
			// under ComponentId + "__inline_edit_info". The incoming selection name differs from
			// the "__selected" + ComponentId name the getter writes.
			set
			{
				if (value == null)
				{
					return;
				}
				if (this.GridMode != GridMode.InfoOnly)
				{
					DataPair dataPair = value.FirstOrDefault((DataPair s) => s.Name == this.ComponentId + "_selected");
					if (dataPair != null)
					{
						IEnumerable<string> selectedIds = ((object[])dataPair.OutputValue)?.Cast<string>();
						this.SetData((selectedIds != null) ? selectedIds.ToArray<string>() : null);
					}
				}
				DataPair controlData = value.FirstOrDefault((DataPair s) => s.Name == "removedRows_" + this.ComponentId);
				if (controlData != null && controlData.OutputValue != null)
				{
					// Rows whose id appears in the removed list are dropped straight from
					// ItemsSource.
					this.data.ItemsSource.RemoveAll(delegate(Tuple<string, ReportRow, object> t)
					{
						object[] removedIds = (object[])controlData.OutputValue;
						string[] removedIdStrings = removedIds?.Cast<string>().ToArray<string>();
						return (removedIdStrings ?? new string[0]).Contains(t.Item1);
					});
				}
				DataPair inlineEditPair = value.FirstOrDefault((DataPair s) => s.Name == this.ComponentId + "__inline_edit_info");
				if (inlineEditPair != null)
				{
					IEnumerable<DataPair> editRows = ((object[])inlineEditPair.OutputValue)?.Cast<DataPair>();
					if (editRows != null)
					{
						foreach (DataPair rowEditPair in editRows)
						{
							IEnumerable<DataPair> editInfos = ((object[])rowEditPair.OutputValue)?.Cast<DataPair>();
							this.EditRow(rowEditPair.Name, editInfos);
						}
					}
				}
			}
		}

		[PropertyHiddenByValue("PickType", PickTypes.PickType, true)]
		[PropertyClassification(0, "Update Columns", new string[]
		{
			"Column Information"
		})]
		[PropertyHiddenByValue("DefinedType", null, true)]
		[UpdateInputTriggered("UpdateRuleDataTrigger", "Update Columns")]
		public int UpdateRuleDataTrigger
		{
			get
			{
				return 0;
			}
			// Acts as a button: any non-zero write resolves the defined type name, assigns it as
			// Type, and rebuilds the columns. Reads always return 0.
			set
			{
				if (value != 0)
				{
					if (!string.IsNullOrEmpty(this.definedType))
					{
						DecisionsType decisionsTypeByFullName = DataStructureService.GetDecisionsTypeByFullName(this.definedType);
						if (decisionsTypeByFullName != null)
						{
							// The cache is cleared before assigning the type. If the type is equal
							// and the setter returns early, the LoadFields below still re-reads
							// the members.
							this._dataDescriptionForType = null;
							this.Type = decisionsTypeByFullName;
						}
					}
					// Runs even when no type was resolved, so the columns are always rebuilt from
					// the current type.
					this.LoadFields();
				}
			}
		}

		private CultureInfo CurrentCulture
		{
			get
			{
				// Requires the surface to be a FormSurface. Any other non-null surface makes the
				// cast throw InvalidCastException.
				return ((FormSurface)this.Surface).CurrentCulture;
			}
		}

		[PropertyHidden]
		public string ParentComponentId { get; set; }

		[PropertyHidden]
		public string SurfaceId { get; set; }

		/// <summary>
		/// Builds the client column list in a fixed layout. It starts with a hidden FirstColumn and
		/// a SecondColumn that is visible (20 wide) only in InlineEdit. Next come the configured
		/// columns named "{FieldName}_{i}", matching BuildRowData's pair names. It ends with hidden
		/// _actions, _RowIndex, _preview, the key column __id_, and a trailing _lastColumn.
		/// Example: two columns without a row link give 9 entries. Design mode or no columns give
		/// none.
		/// </summary>
		public GridColumnInfo[] GetJqGridColumns()
		{
			if (this.IsInDesignMode || this.Columns == null)
			{
				return new GridColumnInfo[0];
			}
			List<GridColumnInfo> list = new List<GridColumnInfo>();
			bool isInlineEdit = this.GridMode == GridMode.InlineEdit;
			list.Add(new GridColumnInfo
			{
				Name = "FirstColumn",
				ColumnName = "FirstColumn",
				Editable = false,
				Edittype = "text",
				Sortable = false,
				Title = false,
				Hidden = true
			});
			list.Add(new GridColumnInfo
			{
				Name = "SecondColumn",
				ColumnName = "",
				Editable = false,
				Edittype = "text",
				Sortable = false,
				Title = false,
				Hidden = !isInlineEdit,
				Width = (isInlineEdit ? 20 : 0),
				Classes = (isInlineEdit ? "CSVPointerColumn" : " ")
			});
			List<GridColumn> gridColumns = new List<GridColumn>(this.Columns);
			for (int i = 0; i < gridColumns.Count; i++)
			{
				bool isRowLink = false;
				if (this.ShowRowLink)
				{
					// Marks which configured columns render as a link. AddColumn marks none here
					// because it adds its own column below.
					switch (this.RowLink)
					{
					case RowLinkType.FirstColumn:
						isRowLink = (i == 0);
						break;
					case RowLinkType.AllColumns:
						isRowLink = true;
						break;
					case RowLinkType.LastColumn:
						isRowLink = (i == gridColumns.Count - 1);
						break;
					}
				}
				list.Add(this.GetGridColumnInfo(gridColumns[i], string.Format("{0}_{1}", gridColumns[i].FieldName, i), isRowLink));
			}
			if (this.ShowRowLink && this.RowLink == RowLinkType.AddColumn)
			{
				string rowLinkColumnName = "RowLink";
				GridColumn column = new GridColumn
				{
					Title = rowLinkColumnName,
					FieldName = rowLinkColumnName,
					Width = 100,
					FullTypeName = typeof(RowLinkType).FullName,
					CanGroup = false,
					CanSort = true,
					OrderBy = SortOrder.None,
					IsVisible = true
				};
				// The added link column goes to the very front, even before FirstColumn.
				list.Insert(0, this.GetGridColumnInfo(column, rowLinkColumnName, true));
			}
			list.Add(new GridColumnInfo
			{
				Name = "_actions",
				ColumnName = "_actions",
				Hidden = true
			});
			list.Add(new GridColumnInfo
			{
				Name = "_RowIndex",
				ColumnName = "_RowIndex",
				Hidden = true
			});
			list.Add(new GridColumnInfo
			{
				Name = "_preview",
				ColumnName = "_preview",
				Hidden = true
			});
			list.Add(new GridColumnInfo
			{
				Name = "__id_",
				ColumnName = "__id_",
				Hidden = true,
				Key = true
			});
			list.Add(new GridColumnInfo
			{
				Name = "_lastColumn",
				ColumnName = "",
				Sortable = false,
				AllowSort = false,
				AllowFilter = false,
				AllowGroup = false,
				Hidden = false,
				Resizable = false
			});
			return list.ToArray();
		}

		/// <summary>
		/// Maps one column to its client description. Editability comes from IsColumnReadonly.
		/// Alignment comes from the column, or from RowTextAlignment when the column does not allow
		/// its own. The formatter and edit options depend on the column kind: row link, bool,
		/// numeric, DateTime, string or enum.
		/// </summary>
		private GridColumnInfo GetGridColumnInfo(GridColumn column, string columnName, bool isRowLink)
		{
			bool editable = this.IsColumnReadonly(column, this.GridMode == GridMode.InlineEdit);
			TextAlignment textAlignment = column.AllowTextAlignment ? column.TextAlignment : this.RowTextAlignment;
			string align = textAlignment.ToString();
			GridColumnInfo gridColumnInfo = new GridColumnInfo();
			string formatter = string.Empty;
			IGridColumnEditOptions editOptions = null;
			GridColumnFormatOptions formatOptions = null;
			string editType = string.Empty;
			string dataType = string.Empty;
			string sortType = string.Empty;
			if (isRowLink)
			{
				formatter = "showlink";
				editOptions = new GridColumnEditOptions("customRowLinkElem", "customRowLinkValue");
				formatOptions = new GridColumnFormatOptions(StringUtils.HtmlToAscii(this.LinkUrl), "_blank");
				editType = "custom";
			}
			else
			{
				Type colType = string.IsNullOrEmpty(column.FullTypeName) ? null : TypeUtilities.FindTypeByFullName(column.FullTypeName, true);
				if (colType == typeof(bool) || colType == typeof(bool?))
				{
					formatter = "threestatecheckbox";
					editOptions = new GridColumnBooleanEditOptions("customThreeStateCheckBoxElem", "customThreeStateCheckBoxValue", column.CanBeNull);
					editType = "custom";
					dataType = "Boolean";
					sortType = "boolean";
				}
				else if (column.IsNumeric)
				{
					// Numeric columns get their own subclass. They keep it because `formatter`
					// stays empty on this branch, so the replacement below is skipped.
					gridColumnInfo = new NumericGridColumnWithFormatter
					{
						Formatter = "dataGridNumber",
						NumberFormat = column.NumericFormat,
						CurrencySymbol = this.CurrentCulture.NumberFormat.CurrencySymbol,
						PercentageSymbol = this.CurrentCulture.NumberFormat.PercentSymbol
					};
					dataType = "Number";
					sortType = "number";
				}
				else if (colType == typeof(DateTime) || colType == typeof(DateTime?))
				{
					if (column.DateTimeFormat == DateTimeFormat.Other)
					{
						editOptions = new GridColumnDateEditOptions(column.CustomDateFormat, this.CurrentCulture);
					}
					else
					{
						editOptions = new GridColumnDateEditOptions(column.DateTimeFormat, this.CurrentCulture);
					}
					formatter = "dataGridDateFormatter";
					formatOptions = new GridColumnFormatOptions(StringUtils.HtmlToAscii(this.LinkUrl), "_blank");
					editType = "custom";
					dataType = "DateTime";
					sortType = "Date";
				}
				else if (colType == typeof(string))
				{
					formatter = "encodeString";
				}
				else
				{
					List<string> enumNames = new List<string>();
					if (colType != null && colType.BaseType != null && colType.BaseType.FullName == typeof(Enum).ToString())
					{
						editType = "select";
						enumNames.AddRange(Enum.GetNames(colType));
						// Formatting the parsed enum value with "{0}" prints its name, so each
						// option is "Name:Name". Example: members Low and High give
						// "Low:Low;High:High".
						string[] values = (from enumName in enumNames
						select Convert.ToString(string.Format("{0}:{1}", Enum.Parse(colType, enumName, true), enumName))).ToArray<string>();
						editOptions = new GridColumnEnumEditOptions(string.Join(";", values));
					}
				}
			}
			// Any other kind with a formatter replaces the plain info object with one that carries
			// the formatter.
			if (!string.IsNullOrEmpty(formatter))
			{
				gridColumnInfo = new GridColumnWithFormatter
				{
					Formatter = formatter
				};
			}
			gridColumnInfo.Label = TranslationServiceHelper.GetMyTranslatedText(column.Title, false);
			gridColumnInfo.Name = columnName;
			gridColumnInfo.Editable = editable;
			gridColumnInfo.Hidden = !column.IsVisible;
			gridColumnInfo.Width = column.Width;
			gridColumnInfo.Sortable = column.CanSort;
			gridColumnInfo.AllowGroup = column.CanGroup;
			gridColumnInfo.AllowSort = column.CanSort;
			gridColumnInfo.Align = align;
			gridColumnInfo.Title = false;
			gridColumnInfo.SortingOrder = column.OrderBy;
			gridColumnInfo.FieldName = column.FieldName;
			gridColumnInfo.Editoptions = editOptions;
			gridColumnInfo.Formatoptions = formatOptions;
			gridColumnInfo.Edittype = editType;
			gridColumnInfo.Resizable = true;
			gridColumnInfo.ColumnName = TranslationServiceHelper.GetMyTranslatedText(column.Title, false);
			gridColumnInfo.DataType = dataType;
			gridColumnInfo.SortType = sortType;
			gridColumnInfo.CultureName = this.CurrentCulture.Name;
			gridColumnInfo.HasCustomValidationMessage = column.SpecifyCustomValidationMessage;
			gridColumnInfo.CustomValidationMessage = column.ValidationMesage;
			gridColumnInfo.AllowUnsafeJavascript = column.AllowUnsafeJavascript;
			return gridColumnInfo;
		}

		/// <summary>
		/// Returns the event stored by ConsumeData, or null if the first load changed no selection.
		/// </summary>
		public ControlValueChangedEventArgs GetEvent()
		{
			return this.startupEvent;
		}

		/// <summary>
		/// Keeps the raw row objects keyed by their ids, plus the selected ids, under Key and
		/// SelectedItemKey.
		/// </summary>
		public DataPair[] GetServerStateData()
		{
			return new DataPair[]
			{
				new DataPair(this.Key, (from t in this.data.ItemsSource
				select new DataPair(t.Item1, t.Item3)).ToArray<DataPair>()),
				new DataPair(this.SelectedItemKey, (from t in this.data.SelectedItems
				select t.Item1).ToArray<string>())
			};
		}

		/// <summary>
		/// Rebuilds the rows from saved state with their original ids through FillRow. FillRow
		/// appends to the current rows instead of replacing them. The selection is then restored by
		/// id.
		/// </summary>
		public void SetServerStateData(IDictionary<string, object> serverStateData)
		{
			if (serverStateData.ContainsKey(this.Key))
			{
				foreach (Tuple<string, ReportRow, object> tuple in (from itemSrc in serverStateData[this.Key] as DataPair[]
				select new Tuple<string, ReportRow, object>(itemSrc.Name, new ReportRow(), itemSrc.OutputValue)).ToArray<Tuple<string, ReportRow, object>>())
				{
					this.FillRow(tuple.Item3, tuple.Item2, tuple.Item1);
				}
			}
			if (serverStateData.ContainsKey(this.SelectedItemKey))
			{
				string[] selectedKeys = serverStateData[this.SelectedItemKey] as string[];
				this.data.SetSelectedByKey(selectedKeys);
			}
		}

		internal Tuple<string, ReportRow, object> GetItemById(string id)
		{
			return this.data.ItemsSource.FirstOrDefault((Tuple<string, ReportRow, object> t) => t.Item1 == id);
		}

		/// <summary>
		/// Takes DataName's value from the form. The select modes apply it as the selection, and
		/// the edit and output modes reload the rows and re-apply the previous selection. A missing
		/// DataName returns null. Otherwise the result is the full ClientData, even in InfoOnly,
		/// where nothing changes.
		/// </summary>
		public NewFormDataEvent Sync(FormDataDictionary data)
		{
			if (!data.ContainsKey(this.DataName))
			{
				return null;
			}
			object dataValue = data[this.DataName];
			switch (this.GridMode)
			{
			case GridMode.SingleSelect:
				if (dataValue != null)
				{
					if (dataValue is IEnumerable)
					{
						this.SelectedRowsData = (dataValue as object[]);
					}
					else
					{
						this.SelectedRowsData = new object[]
						{
							dataValue
						};
					}
					this.data.SetSelected(this.SelectedRowsData);
				}
				break;
			case GridMode.MultipleSelect:
				this.SelectedRowsData = (dataValue as object[]);
				this.data.SetSelected(this.SelectedRowsData);
				break;
			case GridMode.InlineEdit:
			case GridMode.PropertyGridEdit:
			case GridMode.OutputAll:
				this.SetRows(dataValue as object[]);
				this.data.SetSelected(this.SelectedRowsData);
				break;
			}
			return new NewFormDataEvent
			{
				Data = this.ClientData
			};
		}

		/// <summary>
		/// Always reports success. Any problems surface only as events raised by the ServerData
		/// setter.
		/// </summary>
		public bool SetServerData(IDictionary<string, object> serverData)
		{
			this.ServerData = serverData;
			return true;
		}

		public IDictionary<string, object> GetServerData()
		{
			return this.ServerData;
		}

		/// <summary>
		/// Maps data names to fixed labels. The first outcome name is tested first. Example:
		/// DataName "Orders" with no input name makes InputDataName "Orders" too, so "Orders" maps
		/// to "Selected Item", never to "Item Source".
		/// </summary>
		public override string ToFormRuleDataName(string dataName)
		{
			if (dataName == this.OutcomeDataNames?.FirstOrDefault<string>())
			{
				return "Selected Item";
			}
			if (dataName == this.InputDataName)
			{
				return "Item Source";
			}
			if (this.GridMode == GridMode.OutputAll && this.OutputSelectedItem && dataName == this.OutputAllSelectedItemDataName())
			{
				return "Output All Selected Item";
			}
			return dataName;
		}

		/// <summary>
		/// Reverse of ToFormRuleDataName. "Selected Item" becomes the first outcome name, or null
		/// when there are no outcome scenarios.
		/// </summary>
		public override string FromFormRuleDataName(string dataName)
		{
			if (dataName == "Selected Item")
			{
				string[] outcomeDataNames = this.OutcomeDataNames;
				if (outcomeDataNames == null)
				{
					return null;
				}
				return outcomeDataNames.FirstOrDefault<string>();
			}
			else
			{
				if (dataName == "Item Source")
				{
					return this.InputDataName;
				}
				if (dataName == "Output All Selected Item" && this.GridMode == GridMode.OutputAll && this.OutputSelectedItem)
				{
					return this.OutputAllSelectedItemDataName();
				}
				return dataName;
			}
		}

		private string OutputAllSelectedItemDataName()
		{
			return this.DataName + "_Selected";
		}

		/// <summary>
		/// For defined columns, resolves the type name just before writing. It assigns the field
		/// directly, so the columns, cache and notifications are left untouched. A name that cannot
		/// be resolved keeps the previous type.
		/// </summary>
		public void BeforeWrite()
		{
			if (this.pickTypes == PickTypes.DefinedColumn && !string.IsNullOrEmpty(this.definedType))
			{
				DecisionsType decisionsTypeByFullName = DataStructureService.GetDecisionsTypeByFullName(this.definedType);
				if (decisionsTypeByFullName != null)
				{
					this.type = decisionsTypeByFullName;
				}
			}
		}

		/// <summary>
		/// Cache of the read data descriptions for `type`. Null means not loaded yet or failed.
		/// </summary>
		private DataDescription[] _dataDescriptionForType;

		private DynamicDataGridComparer comparer;

		/// <summary>
		/// Row store. Each item is (row id, ReportRow sent to the client, source object), and the
		/// selection is tracked by the same ids.
		/// </summary>
		private ListData<ReportRow> data;

		/// <summary>
		/// Set by ConsumeData when its first selection produces events, and read by GetEvent.
		/// </summary>
		private ControlValueChangedEventArgs startupEvent;

		private PreviewDisplayMode previewMode = PreviewDisplayMode.None;

		private bool showDeleteAction = true;

		private bool autoSelectFirstRow = true;

		private const string INLINE_EDIT_NODE = "Inline Edit";

		private LabelAttributes cellLabelAttributes = new LabelAttributes
		{
			FontFamily = "Arial",
			FontSize = 11.0,
			IsBold = false
		};

		private LabelAttributes headerLabelAttributes = new LabelAttributes
		{
			FontSize = 12.0,
			IsBold = true,
			LabelColor = new DesignerColor
			{
				ColorName = "white"
			},
			FontFamily = "Trebuchet MS"
		};

		private TextAlignment rowTextAlignment;

		private string[] requiredOnOutputs;

		private string[] optionalOnOutputs;

		private GridColumn[] columns;

		private DecisionsType type;

		private bool outputSelectedItem = true;

		private string dataName;

		private bool showRowActions;

		private bool showActions;

		private bool showPreview;

		private string entityIDField;

		private bool showRowLink;

		private RowLinkType rowLink;

		private string linkUrl;

		private string linkText;

		private string addButtonName;

		private string removeButtonName;

		private string[] fields;

		private string[] fieldTypes;

		private GridMode gridMode;

		private PickTypes pickTypes;

		private string definedType;

		private DefaultGroupingColumn[] defaultGroupingColumn;

		private OutcomeScenario[] outcomeScenarios;

		private string[] paths;

		/// <summary>
		/// Latest outbound names copied from the form surface by FillOutcomePaths.
		/// </summary>
		private string[] outcomePaths;

		private string inputDataName;

		private bool selectDefaultItem;

		private bool selectedAll;

		private string selectedItemDataName;

		private string cssClass;

		private const string OUTPUT_ALL_SELECTED_ITEM_KEY = "Output All Selected Item";

		private bool useFormFont;

		private bool editCellOnSingleClick;

		/// <summary>
		/// Last requested selection as source objects. It may be a deferred query over the store's
		/// selected items.
		/// </summary>
		private IEnumerable SelectedRowsData;

		/// <summary>
		/// Null until IsWritable first runs.
		/// </summary>
		private bool? isWritable;

		private List<SilverDynamicDataGridAddButton> dataGridAddButtonsList = new List<SilverDynamicDataGridAddButton>();

		private string addButton;

		private List<SilverDynamicDataGridRemoveButton> dataGridRemoveButtonsList = new List<SilverDynamicDataGridRemoveButton>();

		private string removeButton;

		/// <summary>
		/// Guards the loading of `_dataDescriptionForType`.
		/// </summary>
		private object typeLock = new object();
	}
}
