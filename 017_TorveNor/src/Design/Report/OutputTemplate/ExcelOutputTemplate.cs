/*
 * Holds the settings of one Excel report output template: sheet origin, column header styling, row
 * colors, grouping, chart and flow options. Each setting is a private field marked ORMField and
 * WritableValue, exposed through a property whose PropertyClassification gives its designer order
 * and category path. String colors stay null until set, and the getters then return a default.
 * Each Get*Color method returns a solid DesignerColor only when its Use flag is on. BeforeSave
 * serializes the group formats into a byte array, and AfterRead restores them; BeforeSave also
 * clears the default flag on other default Excel templates, and GetActions offers edit, default
 * and delete actions according to folder permission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Report.OutputTemplate
{
    /// <summary>
    /// A null color field means "use the default". Only the group formats need extra work to be
    /// stored: they travel through groupLevelFormatData rather than through their own list field.
    /// </summary>
    [Writable]
    [Exportable]
    public class ExcelOutputTemplate : ReportOutputTemplate
    {
        /// <summary>
        /// Fallbacks for the column header getters: TitleForegroundColor, TitleBackgroundColor and
        /// TitleSeparatorColor return these while their backing field is null.
        /// </summary>
        public const string DEFAULT_HEADER_BACKGROUND = "#8F8F8F";
        public const string DEFAULT_HEADER_FOREGROUND = "#FFFFFF";
        public const string DEFAULT_HEADER_SEPARATOR = "#E5E5E5";

        public const string DEFAULT_SUMMARY_FOREGROUND = "#000000";
        public const string DEFAULT_SUMMARY_BACKGROUND = "#EBEBEB";

        public const string DEFAULT_LEVEL_SEPARATOR_COLOR = "#C1C1C1";

        /// <summary>
        /// The row getters further down return string literals equal to these three values, not the
        /// constants themselves. Changing a constant here therefore does not change what
        /// RowBackground, AlternateRowBackground or RowSeparatorColor return.
        /// </summary>
        public const string DEFAULT_ROW_BACKGROUND = "#FFFFFF";
        public const string DEFAULT_ALTERNATE_ROW_BACKGROUND = "#F5F5F5";
        public const string DEFAULT_ROW_SEPARATOR_COLOR = "#C2C2C2";

        public const string DATA_VIEW_HEADER_STYLE_NAME = "Data View Header";
        public const string DATA_VIEW_CELL_STYLE_NAME = "Data Cell";
        public const string DATA_VIEW_CELL_ALTERNATE_STYLE_NAME = "Alternated Data Cell";

        #region Template Properties

        [ORMField]
        [WritableValue]
        bool repeatTemplateOnEachPage = true;

        [ORMField]
        [WritableValue]
        bool useRowSeparatorColor = true;
        /// <summary>
        /// Null until a color is stored. RowSeparatorColor reads null as "#C2C2C2", and assigning
        /// null restores that default.
        /// </summary>
        [ORMField]
        [WritableValue]
        string rowSeparatorColor;

        [ORMField]
        [WritableValue]
        bool useRowBackground = true;
        [ORMField]
        [WritableValue]
        string rowBackground;


        //Alternate row background
        [ORMField]
        [WritableValue]
        bool useRowAlternateBackground = true;
        [ORMField]
        [WritableValue]
        string alternateRowBackground;

        [ORMField]
        [WritableValue]
        bool resizeRows = true;

        /// <summary>
        /// Sheet origin; startRow and startColumn both default to 1.
        /// </summary>
        [ORMField]
        [WritableValue]
        int startRow = 1;

        [ORMField]
        [WritableValue]
        int startColumn = 1;

        #endregion

        #region Column Headers

        [ORMField]
        [WritableValue]
        bool includeColumnHeaders = true;

        [ORMField]
        [WritableValue]
        int titleFontSize = 10;

        [ORMField]
        [WritableValue]
        bool isTitleBold = true;

        [ORMField]
        [WritableValue]
        bool useTitleBackgroundColor = false;
        [ORMField]
		[WritableValue]
		bool useTitleSeparatorColor = false;
        //Background color
        [ORMField]
        [WritableValue]
        string titleBackgroundColor;

        [ORMField]
        [WritableValue]
        bool useTitleForegroundColor = false;
        //Foreground color
        [ORMField]
        [WritableValue]
        string titleForegroundColor;


        [ORMField]
        [WritableValue]
        string titleSeparatorColor;

        #endregion

        #region Data Grouping Props

        //Data Grouping
        [ORMField]
        [WritableValue]
        bool includeGroups = true;

        [ORMField]
        [WritableValue]
        bool outlineGroups;

        [ORMField]
        [WritableValue]
        bool indentGroups;

        /// <summary>
        /// Working list behind the GroupLevelFormat property. It has no ORMField attribute, so its
        /// contents only reach storage as groupLevelFormatData, which BeforeSave fills and
        /// AfterRead reads back.
        /// </summary>
        List<GroupLevelFormat> groupLevelFormat = new List<GroupLevelFormat>();

        /// <summary>
        /// Serialized GroupLevelFormatData. It lags behind the list until the next BeforeSave
        /// rewrites it.
        /// </summary>
        [ORMField]
        [WritableValue]
        byte[] groupLevelFormatData;

        #endregion

        #region Data Models
        //Data Models
        [ORMField]
        [WritableValue]
        bool onlyCurrentReportView;
        #endregion

        //Charts
        [ORMField]
        [WritableValue]
        bool onlyChartData=false;

        /// <summary>
        /// Identifier of a Flow element picked through FlowId's editor; null when none is picked.
        /// </summary>
        [ORMField]
        [WritableValue]
        string flowId;

        /// <summary>
        /// Both counts default to 0 and, unlike StartRow and StartColumn, carry no number rule
        /// attribute.
        /// </summary>
        [ORMField]
        [WritableValue]
        int rowsToRepeatAtTop = 0;

        [ORMField]
        [WritableValue]
        int columnsToRepeatAtLeft = 0;

        /// <summary>
        /// Assigns the same values as the field initializers and starts an empty format list, so a
        /// new template begins with headers on, bold 10-point titles, no custom title colors, and
        /// origin 1,1.
        /// </summary>
        public ExcelOutputTemplate()
        {
            this.outlineGroups = false;
            this.indentGroups = false;
            this.titleFontSize = 10;
            this.isTitleBold = true;
            this.useTitleBackgroundColor = false;
            this.useTitleForegroundColor = false;
            this.useTitleSeparatorColor = false;
            this.startRow = 1;
            this.startColumn = 1;
            this.groupLevelFormat = new List<GroupLevelFormat>();
        }
        /// <summary>
        /// Always Excel, whatever the other settings hold.
        /// </summary>
        public override OutputTemplateType TemplateType => OutputTemplateType.Excel;

        #region properties

        /// <summary>
        /// The setter stores any int, including 0 or negatives; the NumberAboveRule attribute is
        /// the only bound declared, and it is not checked when the property is set in code.
        /// </summary>
        [NumberAboveRule(0)]
        [PropertyClassification(2, "Start Row", new string[] { "Template Properties" })]
        public int StartRow
        {
            get { return startRow; }
            set { if (startRow != value) { startRow = value; } }
        }

        [NumberAboveRule(0)]
        [PropertyClassification(3, "Start Column", new string[] { "Template Properties" })]
        public int StartColumn
        {
            get { return startColumn; }
            set { if (startColumn != value) { startColumn = value; } }
        }

        [PropertyClassification(4, "Resize Rows", new string[] { "Template Properties" })]
        public bool ResizeRows
        {
            get { return resizeRows; }
            set { if (resizeRows != value) { resizeRows = value; } }
        }

        [PropertyClassification(1, "Include Column Headers", new string[] { "Template Properties", "Column Headers" })]
        public bool IncludeColumnHeaders
        {
            get { return includeColumnHeaders; }
            set { if (includeColumnHeaders != value) { includeColumnHeaders = value; } }
        }
        /// <summary>
        /// Default 10. As with StartRow, the setter itself accepts any value; the bounds exist only
        /// as attributes.
        /// </summary>
        [NumberAboveRule(7)]
        [NumberBelowRule(36)]
        [PropertyClassification(2, "Header Font Size", new string[] { "Template Properties", "Column Headers" })]
        public int TitleFontSize
        {
            get { return titleFontSize; }
            set { if (titleFontSize != value) { titleFontSize = value; } }
        }

        [PropertyClassification(3, "Use Bold Font", new string[] { "Template Properties", "Column Headers" })]
        [PropertyHiddenByValue("IncludeColumnHeaders", true)]
        public bool IsTitleBold
        {
            get { return isTitleBold; }
            set { if (isTitleBold != value) { isTitleBold = value; } }
        }
        [PropertyClassification(4, "Define Foreground Color", new string[] { "Template Properties", "Column Headers" })]
        [PropertyHiddenByValue("IncludeColumnHeaders", true)]
        public bool UseTitleForegroundColor
        {
            get { return useTitleForegroundColor; }
            set { if (useTitleForegroundColor != value) { useTitleForegroundColor = value; } }
        }
        [ColorPickerEditor(true, true)]
        [PropertyClassification(5, "Foreground Color", new string[] { "Template Properties", "Column Headers" })]
        [PropertyHiddenByValue("IncludeColumnHeaders", true)]
        [PropertyHiddenByValue("UseTitleForegroundColor", true)]
        public string TitleForegroundColor
        {
            // Never returns null. An unset field reads as DEFAULT_HEADER_FOREGROUND even while
            // UseTitleForegroundColor is false, so callers must check the flag themselves.
            get { return titleForegroundColor ?? DEFAULT_HEADER_FOREGROUND; }
            set { if (titleForegroundColor != value) { titleForegroundColor = value; } }
        }

        [PropertyClassification(6, "Define Background Color", new string[] { "Template Properties", "Column Headers" })]
        [PropertyHiddenByValue("IncludeColumnHeaders", true)]
        public bool UseTitleBackgroundColor
        {
            get { return useTitleBackgroundColor; }
            set { if (useTitleBackgroundColor != value) { useTitleBackgroundColor = value; } }
        }
        [ColorPickerEditor(true, true)]
        [PropertyClassification(7, "Background Color", new string[] { "Template Properties", "Column Headers" })]
        [PropertyHiddenByValue("IncludeColumnHeaders", true)]
        [PropertyHiddenByValue("UseTitleBackgroundColor", true)]
        public string TitleBackgroundColor
        {
            get { return titleBackgroundColor ?? DEFAULT_HEADER_BACKGROUND; }
            set { if (titleBackgroundColor != value) { titleBackgroundColor = value; } }
        }

        [PropertyClassification(8, "Define Separator Color", new string[] { "Template Properties", "Column Headers" })]
        [PropertyHiddenByValue(nameof(IncludeColumnHeaders), true)]
        public bool UseTitleSeparatorColor
        {
            get { return useTitleSeparatorColor; }
            set { if (useTitleSeparatorColor != value) { useTitleSeparatorColor = value; } }
        }
        [ColorPickerEditor(true, true)]
        [PropertyClassification(9, "Separator Color", new string[] { "Template Properties", "Column Headers" })]
        [PropertyHiddenByValue("IncludeColumnHeaders", true)]
        [PropertyHiddenByValue(nameof(UseTitleSeparatorColor), true)]
        public string TitleSeparatorColor
        {
            get { return titleSeparatorColor ?? DEFAULT_HEADER_SEPARATOR; }
            set { if (titleSeparatorColor != value) { titleSeparatorColor = value; } }
        }
        /// <summary>
        /// Returns null when the flag is off, so callers can treat null as "no separator".
        /// Otherwise it wraps TitleSeparatorColor as a solid color, which is
        /// DEFAULT_HEADER_SEPARATOR when nothing was set.
        /// </summary>
        public DesignerColor GetTitleSeparatorColor()
        {
			if (!this.UseTitleSeparatorColor)
			{
				return null;
			}
			return new DesignerColor()
			{
				Type = ThemeGradientType.SolidColor,
				ColorName = this.TitleSeparatorColor
			};
		}

        #endregion
        #region properties: Data Grouping

        [PropertyClassification(1, "Include Groups", new string[] { "Template Properties", "Data Grouping" })]
        public bool IncludeGroups
        {
            get { return includeGroups; }
            set { if (includeGroups != value) { includeGroups = value; } }
        }
        [PropertyClassification(4, "Is Collapsable", new string[] { "Template Properties", "Data Grouping" })]
        [PropertyHiddenByValue("IncludeGroups", true)]
        public bool OutlineGroups
        {
            get { return outlineGroups; }
            set { if (outlineGroups != value) { outlineGroups = value; } }
        }

        [PropertyClassification(5, "Indent Groups", new string[] { "Template Properties", "Data Grouping" })]
        [PropertyHiddenByValue("IncludeGroups", true)]
        public bool IndentGroups
        {
            get { return indentGroups; }
            set { if (indentGroups != value) { indentGroups = value; } }
        }


        /// <summary>
        /// The format list is exposed as an array. Setting it renumbers every element's Level by
        /// its position, so the stored order defines the group depth.
        /// </summary>
        [WritableValue]
        [PropertyClassification(6, "Group Format", new string[] { "Template Properties", "Data Grouping" })]
        public GroupLevelFormat[] GroupLevelFormat
        {
            get
            {
                // ToArray returns a new array each call. Editing the array's slots does not change
                // the list, but the elements are the same objects, so changing an element's fields
                // does.
                return groupLevelFormat.ToArray();
            }
            set
            {
                // The list is cleared before the loop. Assigning the getter's own result back is
                // still fine, because the getter already returned a separate array. A null value
                // leaves the list empty.
                this.groupLevelFormat.Clear();

                int index = 0;
                foreach (GroupLevelFormat level in (value ?? new GroupLevelFormat[0]))
                {
                    // Overwrites whatever Level the caller set. For example, formats passed with
                    // Levels 5, 2 and 9 end up as 0, 1 and 2. A null element throws here after the
                    // earlier ones were added.
                    level.Level = index;
                    this.groupLevelFormat.Add(level);
                    index++;
                }
            }
        }
        #endregion

        #region properties: Data Models
        [PropertyClassification(1, "Only Data", new String[] { "Template Properties", "Charts" })]
        public bool OnlyChartData
        {
            get { return onlyChartData; }
            set { if (onlyChartData != value) { onlyChartData = value; } }
        }

		[PropertyClassification(5, "Repeat Template On Each Page", new string[]
		{
			"Template Properties"
		})]
		public bool RepeatTemplateOnEachPage
		{
			get
			{
				return this.repeatTemplateOnEachPage;
			}
			set
			{
				if (this.repeatTemplateOnEachPage != value)
				{
					this.repeatTemplateOnEachPage = value;
				}
			}
		}
		[PropertyClassification(6, "Define Separator Color", new string[]
		{
			"Template Properties"
		})]
		public bool UseRowSeparatorColor
		{
			get
			{
				return this.useRowSeparatorColor;
			}
			set
			{
				if (this.useRowSeparatorColor != value)
				{
					this.useRowSeparatorColor = value;
				}
			}
		}
		[ColorPickerEditor(true, true)]
		[PropertyClassification(7, "Separator Color", new string[]
		{
			"Template Properties"
		})]
		[PropertyHiddenByValue("UseRowSeparatorColor", true)]
		public string RowSeparatorColor
		{
			get
			{
				// Reads the field once; null yields "#C2C2C2", so the getter never returns null.
				string result;
				if ((result = this.rowSeparatorColor) == null)
				{
					result = "#C2C2C2";
				}
				return result;
			}
			set
			{
				if (this.rowSeparatorColor != value)
				{
					this.rowSeparatorColor = value;
				}
			}
		}
		/// <summary>
		/// Same pattern as GetTitleSeparatorColor: null when UseRowSeparatorColor is false,
		/// otherwise a solid color built from RowSeparatorColor.
		/// </summary>
		public DesignerColor GetRowSeparatorColor()
		{
			if (!this.UseRowSeparatorColor)
			{
				return null;
			}
			return new DesignerColor
			{
				Type = ThemeGradientType.SolidColor,
				ColorName = this.RowSeparatorColor
			};
		}
		[PropertyClassification(8, "Define Row Background", new string[]
		{
			"Template Properties"
		})]
		public bool UseRowBackground
		{
			get
			{
				return this.useRowBackground;
			}
			set
			{
				if (this.useRowBackground != value)
				{
					this.useRowBackground = value;
				}
			}
		}
		[ColorPickerEditor(true, true)]
		[PropertyClassification(9, "Row Background", new string[]
		{
			"Template Properties"
		})]
		[PropertyHiddenByValue("UseRowBackground", true)]
		public string RowBackground
		{
			get
			{
				string result;
				// A null field falls back to "#FFFFFF", the same value as DEFAULT_ROW_BACKGROUND.
				if ((result = this.rowBackground) == null)
				{
					result = "#FFFFFF";
				}
				return result;
			}
			set
			{
				if (this.rowBackground != value)
				{
					this.rowBackground = value;
				}
			}
		}
		/// <summary>
		/// Null when row backgrounds are off; otherwise a solid color from RowBackground.
		/// </summary>
		public DesignerColor GetRowBackground()
		{
			if (!this.UseRowBackground)
			{
				return null;
			}
			return new DesignerColor
			{
				Type = ThemeGradientType.SolidColor,
				ColorName = this.RowBackground
			};
		}
		[PropertyClassification(10, "Define Alternate Row Background", new string[]
		{
			"Template Properties"
		})]
		public bool UseRowAlternateBackground
		{
			get
			{
				return this.useRowAlternateBackground;
			}
			set
			{
				if (this.useRowAlternateBackground != value)
				{
					this.useRowAlternateBackground = value;
				}
			}
		}
		[ColorPickerEditor(true, true)]
		[PropertyClassification(11, "Alternate Row Background", new string[]
		{
			"Template Properties"
		})]
		[PropertyHiddenByValue("UseRowAlternateBackground", true)]
		public string AlternateRowBackground
		{
			get
			{
				string result;
				// A null field falls back to "#F5F5F5", the same value as
				// DEFAULT_ALTERNATE_ROW_BACKGROUND.
				if ((result = this.alternateRowBackground) == null)
				{
					result = "#F5F5F5";
				}
				return result;
			}
			set
			{
				if (this.alternateRowBackground != value)
				{
					this.alternateRowBackground = value;
				}
			}
		}
		/// <summary>
		/// Null when alternate backgrounds are off, independent of UseRowBackground; otherwise a
		/// solid color from AlternateRowBackground.
		/// </summary>
		public DesignerColor GetAlternateRowBackground()
		{
			if (!this.UseRowAlternateBackground)
			{
				return null;
			}
			return new DesignerColor
			{
				Type = ThemeGradientType.SolidColor,
				ColorName = this.AlternateRowBackground
			};
		}
		[PropertyClassification(12, "Rows To Repeat At Top", new string[]
		{
			"Template Properties"
		})]
		public int RowsToRepeatAtTop
		{
			get
			{
				return this.rowsToRepeatAtTop;
			}
			set
			{
				if (this.rowsToRepeatAtTop != value)
				{
					this.rowsToRepeatAtTop = value;
				}
			}
		}
		[PropertyClassification(13, "Columns To Repeat At Left", new string[]
		{
			"Template Properties"
		})]
		public int ColumnsToRepeatAtLeft
		{
			get
			{
				return this.columnsToRepeatAtLeft;
			}
			set
			{
				if (this.columnsToRepeatAtLeft != value)
				{
					this.columnsToRepeatAtLeft = value;
				}
			}
		}
		[PropertyClassification(14, "Include Only Current Report View", new string[]
		{
			"Template Properties"
		})]
		public bool IncludeOnlyCurrentReportView
		{
			// Backed by onlyCurrentReportView; the property name differs from the field name.
			get { return onlyCurrentReportView; }
			set { if (onlyCurrentReportView != value) { onlyCurrentReportView = value; } }
		}

        /// <summary>
        /// The picker offers only Flow elements, filtered by ExportedReportFlowBehavior. The stored
        /// value is the identifier string, and null means no flow.
        /// </summary>
        [PropertyClassification(15, "Process Output Flow", new string[]
        {
            "Template Properties"
        })]
        [ElementRegistrationPickerEditor(new TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType[] { TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Flow }, typeof(ExportedReportFlowBehavior), PickerActions.All)]
        public string FlowId
        {
            get { return flowId; }
            set { if (flowId != value) { flowId = value; } }
        }
        #endregion

        /// <summary>
        /// Builds the action list for the current user on top of the base actions. The template's
        /// folder permission decides what is added: edit and set-as-default need CanEdit, and
        /// delete needs CanDelete.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			List<BaseActionType> actions = new List<BaseActionType>(base.GetActions(userContext, types));
			// Without a folder there is nothing to check, so only the base actions are returned.
			// The same happens below when the folder does not exist.
			if (string.IsNullOrEmpty(base.EntityFolderID))
			{
				return actions.ToArray();
			}
			// The folder lookups run under a registered system user context. The using block
			// disposes it before the method returns on every path.
			using (DisposableUserContext context = UserContextHolder.Register(new SystemUserContext()))
			{
				if (!FolderService.Instance.Exists(context, base.EntityFolderID))
				{
					return actions.ToArray();
				}
				// The permission is computed for the requesting user's account, not for the system
				// context that performs the lookup.
				FolderPermission effectivePermission = FolderService.GetAccountEffectivePermissionInternal(context, base.EntityFolderID, userContext.GetAccount().AccountID);
				// The masked test passes only when the CanEdit flag is present in the effective
				// permission, whatever other flags are combined with it.
				if (FolderPermission.CanEdit == (effectivePermission & FolderPermission.CanEdit))
				{
					// The save callback ignores its arguments and saves this instance. A null
					// CancelActionName is passed explicitly.
					actions.Add(new EditObjectAction(typeof(ExcelOutputTemplate), "Edit Template", "Edit exiting report output template", "Edit Template", this, null, SaveTemplate)
					{
						IsDefaultGridAction = true,
						OkActionName = "SAVE",
						CancelActionName = null
					});
					// Set As Default is only offered when the template is not already the default,
					// and never as a group action.
					if (!base.IsDefault)
					{
						actions.Add(new YesNoAction("Set As Default", "Makes this template the default one", null, SetAsDefault, "Make this default template", "Are you sure you want to make this spreadsheet template the default one")
						{
							AllowGroupActions = false
						});
					}
				}
				// Checked separately from CanEdit, so a user with only CanDelete still gets Delete
				// without Edit.
				if (FolderPermission.CanDelete == (effectivePermission & FolderPermission.CanDelete))
				{
					actions.Add(new YesNoAction("Delete", "Deletes template", DeleteTemplate, "Delete Template", "Are you sure you want to delete this template?"));
				}
			}
			return actions.ToArray();
		}
        /// <summary>
        /// Runs the base step first, then keeps a single default Excel template, then refreshes
        /// groupLevelFormatData from the current list. The serialization must come last so the
        /// stored bytes match the list as it is at save time.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();

            // Any current default templates need to be updated first
            ExcelOutputTemplate[] currentDefaultTemplates = null;
            if (IsDefault)
            {
				// Finds other templates flagged as default. Excluding this TemplateID keeps the
				// template being saved from being cleared.
				ORM<ExcelOutputTemplate> query = new ORM<ExcelOutputTemplate>();
				currentDefaultTemplates = query.Fetch(new WhereCondition[] { new AndWhereSet(new WhereCondition[] { new FieldWhereCondition("template_id", QueryMatchType.DoesNotEqual, TemplateID), new FieldWhereCondition("is_default", QueryMatchType.Equals, true) }) }, false, false);
            }
            
            // currentDefaultTemplates stays null when this template is not default, and then the
            // loop is skipped.
            if (IsDefault && ArrayUtilities.IsNotEmpty(currentDefaultTemplates))
            {
                foreach (ExcelOutputTemplate template in currentDefaultTemplates)
                {
                    // Each earlier default is cleared and saved on its own, before this template's
                    // own data is written.
                    template.IsDefault = false;
                    template.SaveTemplate();
                }
            }

            // The array is wrapped in GroupLevelFormatData for serialization. An empty list still
            // produces serialized data, not a null array.
            GroupLevelFormatData levelFormat = new GroupLevelFormatData
            {
                GroupLevelFormat = this.GroupLevelFormat
            };

            this.groupLevelFormatData = ObjectGraphSerializer.Serialize(levelFormat);
        }

        /// <summary>
        /// Restores the group format list from the stored bytes after the base read. A null or
        /// empty byte array leaves the list as the constructor made it.
        /// </summary>
        public override void AfterRead()
        {
            base.AfterRead();
            if (ArrayUtilities.IsNotEmpty(groupLevelFormatData))
            {
                GroupLevelFormatData levelFormat = ObjectGraphSerializer.Deserialize<GroupLevelFormatData>(groupLevelFormatData, DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                if (levelFormat != null)
                {
                    // Assigned through the property, so levels are renumbered by position again
                    // and the list replaces any earlier contents.
                    this.GroupLevelFormat = levelFormat.GroupLevelFormat;
                }
            }
        }

		/// <summary>
		/// Adapter matching the edit action's callback shape; both arguments are ignored.
		/// </summary>
		private void SaveTemplate(AbstractUserContext usercontext, object obj)
		{
			this.SaveTemplate();
		}

		/// <summary>
		/// Deletes this instance; the entity ID argument is not used.
		/// </summary>
		private void DeleteTemplate(AbstractUserContext userContext, string entityID)
		{
			this.DeleteTemplate();
		}

		/// <summary>
		/// The flag is set before saving so the saved state is the default one.
		/// </summary>
		private void SetAsDefault(AbstractUserContext userContext, string entityID)
		{
			this.IsDefault = true;
			this.SaveTemplate();
		}
	}

	/// <summary>
	/// Wrapper that gives the format array a single object for ObjectGraphSerializer in BeforeSave
	/// and AfterRead.
	/// </summary>
	[Writable]
	[Exportable]
	public class GroupLevelFormatData
	{
		private GroupLevelFormat[] groupLevelFormat;

		[WritableValue]
		public GroupLevelFormat[] GroupLevelFormat
		{
			get
			{
				// Never returns null: an unset array reads as empty, so AfterRead can assign it
				// without its own null check.
				return this.groupLevelFormat ?? new GroupLevelFormat[0];
			}
			set
			{
				this.groupLevelFormat = value;
			}
		}
	}
}
