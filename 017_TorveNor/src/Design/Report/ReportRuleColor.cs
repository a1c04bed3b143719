/*
 * Holds the settings for one report coloring rule: which source drives it (a rule, a color flow or
 * an icon flow), that element's id, the colors, icon, font and CSS overrides, and how the
 * element's inputs bind to report columns. Assigning a new element id looks up its registration in
 * configuration storage and rebuilds the bindings by input name, keeping field choices for names
 * that still exist. Each read of RuleInputBindings refreshes every binding's selectable fields
 * from the ReportDefinition columns, so ReportDefinition should be set before bindings are edited.
 * Validation and export both branch on Source, and export relies on cached existence checks.
 * ReportRuleColorBinding pairs one input name with one report field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data.ObjectComparison;
using static System.FormattableString;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Report
{

    [Writable]
    [CategoryClassification(0, "Inputs")]
    [CategoryClassification(1, "Flow Informations")]
    [CategoryClassification(2, "Rule Information")]
    [CategoryClassification(3, "Inputs Bindings")]
    [CategoryClassification(20, "Color Information")]
    [CategoryClassification(21, "View")]
    public class ReportRuleColor : INotifyPropertyChanged, IObjectComparisonDescriptor, IValidationSource, IExportable
    {

        /// <summary>
        /// Display name of the last registration looked up. UpdateRuleInputBindings fills it, or
        /// ToString fills it lazily. Unlike the fields below, it has no [WritableValue].
        /// </summary>
        String ruledisplayName;

        [WritableValue]
        private String ruleId;

        [WritableValue]
        private DesignerColor backgroundColor;

        [WritableValue]
        private DesignerColor foregroundColor;

        [WritableValue]
        private DesignerColor selectedBackgroundColor;

        [WritableValue]
        private DesignerColor selectedForegroundColor;

        [WritableValue]
        private ReportRuleColorBinding[] ruleInputBindings;

        [WritableValue]
        private ImageInfo imageInfo;

        [WritableValue]
        private ReportRuleSource source;

        [WritableValue]
        private String colorFlowId;

        [WritableValue]
        private String iconFlowId;

        /// <summary>
        /// Null until RuleExists first performs a lookup, then holds that result. The setters shown
        /// never clear it, so later RuleId changes do not trigger a new check.
        /// </summary>
        private bool? checkedRuleExists;

        /// <summary>
        /// Same role as checkedRuleExists, for FlowExists.
        /// </summary>
        private bool? checkedFlowExists;

        private bool overrideFont;
        private LabelAttributes fontAttributes;
        private string cssClassName;

        public ReportRuleColor()
        {
        }

        [PropertyHidden]
        internal bool RuleExists
        {
            get
            {
                // A null RuleId returns false without caching, so a lookup still happens once an
                // id is assigned.
                if (!checkedRuleExists.HasValue && checkedRuleExists.HasValue == false)
                {
                    if (RuleId == null)
                        return false;
                    try
                    {
                        // Only whether this call throws matters. Any exception, including a
                        // missing rule, is recorded as "does not exist".
                        RuleEngine.LoadRuleByID(RuleId, false, true);
                        checkedRuleExists = true;
                    }
                    catch
                    {
                        checkedRuleExists = false;
                    }
                }
                // Reached only after the block above has set the value, so .Value cannot fail
                // here.
                return checkedRuleExists.Value;
            }
        }

        /// <summary>
        /// Uses the same caching as RuleExists but checks only one flow: ColorFlowId when set and
        /// Source is not IconFlow, otherwise IconFlowId.
        /// </summary>
        [PropertyHidden]
        internal bool FlowExists
        {
            get
            {
                if (!checkedFlowExists.HasValue && checkedFlowExists.HasValue == false)
                {
                    // With both ids null, returns false uncached, as RuleExists does for a null
                    // RuleId.
                    if (ColorFlowId == null && IconFlowId == null)
                        return false;
                    try
                    {
                        string id = String.Empty;
                        // With both ids set, Source ColorFlow uses ColorFlowId and Source IconFlow
                        // uses IconFlowId. With Source Rule and only ColorFlowId set, ColorFlowId
                        // is checked.
                        if (ColorFlowId != null && Source != ReportRuleSource.IconFlow)
                        {
                            id = ColorFlowId;
                        }
                        else if (IconFlowId != null)
                        {
                            id = IconFlowId;
                        }

                        // The loaded flow is discarded; success alone marks the flow as existing.
                        var result = FlowEngine.LoadFlowByID(id, false, true);
                        checkedFlowExists = true;
                    }
                    catch
                    {
                        checkedFlowExists = false;
                    }
                }
                return checkedFlowExists.Value;
            }
        }

        /// <summary>
        /// Changing Source does not rebuild the bindings. That happens only through an id setter or
        /// UpdateRuleInputsTrigger.
        /// </summary>
        [PropertyClassification(1, "Rule Source", "Inputs")]
        public ReportRuleSource Source
        {
            get { return source; }
            set
            {
                source = value;
                OnPropertyChanged(nameof(Source));
            }
        }

        [ElementRegistrationPickerEditor(ElementType.Flow, BehaviorTypeName = "TorveNor.Design.Flow.ReportColorFlowBehavior")]
        [PropertyClassification(2, "Color Flow", "Flow Informations")]
        [PropertyHiddenByValue("Source", ReportRuleSource.ColorFlow, false)]
        public string ColorFlowId
        {
            get { return colorFlowId; }
            set
            {
                // Assigning the same id is a no-op, so no registration lookup or binding rebuild
                // runs.
                if (colorFlowId != value)
                {
                    colorFlowId = value;
                    OnPropertyChanged(nameof(ColorFlowId));
                    // All three id setters rebuild the same binding array. The most recently
                    // assigned id, whatever Source is, decides which inputs are listed.
                    UpdateRuleInputBindings(colorFlowId);
                }
            }
        }

        [ElementRegistrationPickerEditor(ElementType.Flow, BehaviorTypeName = "TorveNor.Design.Flow.ReportIconFlowBehavior")]
        [PropertyClassification(2, "Icon Flow", "Flow Informations")]
        [PropertyHiddenByValue("Source", ReportRuleSource.IconFlow, false)]
        public string IconFlowId
        {
            get { return iconFlowId; }
            set
            {
                if (iconFlowId != value)
                {
                    iconFlowId = value;
                    OnPropertyChanged(nameof(IconFlowId));
                    UpdateRuleInputBindings(iconFlowId);
                }
            }
        }

        [ElementRegistrationPickerEditor(ElementType.Rule)]
        [PropertyClassification(10, "Rule", "Rule Information")]
        [PropertyHiddenByValue("Source", ReportRuleSource.Rule, false)]
        public string RuleId
        {
            get { return ruleId; }
            set
            {
                if (ruleId != value)
                {
                    ruleId = value;
                    OnPropertyChanged(nameof(RuleId));
                    UpdateRuleInputBindings(ruleId);
                }
            }
        }

        [PropertyClassification(10, "Background", "Color Information")]
        [ColorPickerEditor(false, false)]
        [PropertyHiddenByValue("Source", ReportRuleSource.Rule, false)]
        public DesignerColor BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        [PropertyClassification(10, "Foreground", "Color Information")]
        [ColorPickerEditor(false, false)]
        [PropertyHiddenByValue("Source", ReportRuleSource.Rule, false)]
        public DesignerColor ForegroundColor
        {
            get { return foregroundColor; }
            set
            {
                foregroundColor = value;
                OnPropertyChanged(nameof(ForegroundColor));
            }
        }

        [PropertyClassification(20, "Background - Selected", "Color Information")]
        [ColorPickerEditor(false, false)]
        [PropertyHiddenByValue("Source", ReportRuleSource.Rule, false)]
        public DesignerColor SelectedBackgroundColor
        {
            get { return selectedBackgroundColor; }
            set
            {
                selectedBackgroundColor = value;
                OnPropertyChanged(nameof(SelectedBackgroundColor));
            }
        }

        [PropertyClassification(10, "Foreground - Selected", "Color Information")]
        [ColorPickerEditor(false, false)]
        [PropertyHiddenByValue("Source", ReportRuleSource.Rule, false)]
        public DesignerColor SelectedForegroundColor
        {
            get { return selectedForegroundColor; }
            set
            {
                selectedForegroundColor = value;
                OnPropertyChanged(nameof(SelectedForegroundColor));
            }
        }

        [PropertyClassification(21, "Icon Image", "Color Information")]
        [PropertyHiddenByValue("Source", ReportRuleSource.Rule, false)]
        public ImageInfo ImageInfo
        {
            get { return imageInfo; }
            set
            {
                imageInfo = value;
                OnPropertyChanged(nameof(ImageInfo));
            }
        }

        [WritableValue]
        [PropertyClassification(22, "Override Font", "View")]
        public bool OverrideFont {
            get => this.overrideFont;
            set
            {
                this.overrideFont = value;
                OnPropertyChanged(nameof(OverrideFont));
                // Also notifies FontAttributes, whose visibility depends on OverrideFont, so
                // editors re-evaluate it.
                OnPropertyChanged(nameof(FontAttributes));
            }
        }

        [WritableValue]
        [PropertyClassification(23, "Font Attributes", "View")]
        [PropertyHiddenByValue(nameof(OverrideFont), false, true)]
        public LabelAttributes FontAttributes {
            get => this.fontAttributes;
            set
            {
                this.fontAttributes = value;
                OnPropertyChanged(nameof(FontAttributes));
            }
        }

        [WritableValue]
        [PropertyClassification(24, "Css Class Name", "View")]
        public string CssClassName
        {
            get => this.cssClassName;
            set
            {
                this.cssClassName = value;
                OnPropertyChanged(nameof(CssClassName));
            }
        }

        /// <summary>
        /// Excluded from serialization by [IgnoreDataMember]. It only supplies the column list that
        /// RuleInputBindings offers to each binding; when it is null, bindings get an empty list.
        /// </summary>
        [PropertyHidden]
        [IgnoreDataMember]
        public ReportDefinition ReportDefinition
        {
            get;
            set;
        }

        [LinkArrayEditor(true, true, false)]
        [PropertyClassification(10, "Rule/Flow Inputs", "Inputs Bindings")]
        public ReportRuleColorBinding[] RuleInputBindings
        {
            // Reading this has a side effect: each non-null binding's AvailableFields is
            // overwritten with the report's column names in column order. For example, columns
            // Name and Amount give every binding ["Name", "Amount"].
            get
            {
                if (ruleInputBindings != null)
                {
                    if (ruleInputBindings.Any(r => r != null))
                    {
                        var columns = this.ReportDefinition == null
                            ? new ReportColumn[0]
                            : this.ReportDefinition.Columns;

                        var columnNames = columns.Select(c => c.FieldData.Name).ToArray();

                        foreach (var binding in ruleInputBindings)
                        {
                            if (binding != null)
                                binding.AvailableFields = columnNames;
                        }
                    }
                }

                return ruleInputBindings;
            }
            set
            {
                OnPropertyChanged(nameof(RuleInputBindings));
            }
        }

        /// <summary>
        /// Loads the element registration for elementId under the current user context and uses its
        /// InputData as the new input list. If no registration is found, the bindings become an
        /// empty array and ruledisplayName keeps its previous value.
        /// </summary>
        private void UpdateRuleInputBindings(string elementId)
        {
            ElementRegistration ruleRegistration =
                EntityServiceHelper.GetByID<ElementRegistration>(ConfigurationStorageService.Instance, UserContextHolder.GetCurrent(), elementId, false);

            DataDescription[] ruleInputs = null;
            if (ruleRegistration != null)
            {
                ruleInputs = ruleRegistration.InputData;
                ruledisplayName = ruleRegistration.EntityName;
            }

            // Reads through the property, so old bindings also get their AvailableFields refreshed
            // before being reused.
            ReportRuleColorBinding[] oldInputs = RuleInputBindings ?? new ReportRuleColorBinding[0];
            ruleInputBindings = (ruleInputs ?? new DataDescription[0]).Select((dd) =>
            {
                // Keeps existing bindings by matching input name. Example: old bindings A→Col1 and
                // B→Col2 with new inputs B and C give [B→Col2, C→(none)]; A is dropped. The result
                // follows the registration's input order.
                var binding = oldInputs.FirstOrDefault(oi => oi.InputName == dd.Name);
                if (binding == null)
                {
                    binding = new ReportRuleColorBinding()
                    {
                        InputName = dd.Name
                    };
                }
                return binding;
            }).ToArray();
            OnPropertyChanged(nameof(RuleInputBindings));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes raising safe when nothing is subscribed.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// Acts as a command for an editor. The getter always returns 0, and any nonzero assignment
        /// rebuilds the bindings for the id that matches Source. Unlike the id setters, this
        /// refreshes even when the id has not changed.
        /// </summary>
        [PropertyClassification(15, "Update Rule/Flow Inputs Trigger", "Inputs Bindings")]
        [PropertyEditor("NorbeTix.UI.Forms.UpdateRuleDataTriggerEditor, Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "UpdateRuleDataTriggerEditor")]
        public int UpdateRuleInputsTrigger
        {
            get
            {
                return 0;
            }
            set
            {
                if (value != 0)
                {
                    // Rule, and any Source value other than the two flows, falls back to ruleId.
                    string id = this.ruleId;
                    if (source == ReportRuleSource.ColorFlow)
                    {
                        id = this.colorFlowId;
                    }
                    else if (source == ReportRuleSource.IconFlow)
                    {
                        id = this.iconFlowId;
                    }

                    UpdateRuleInputBindings(id);
                }
            }
        }

        /// <summary>
        /// Chooses the id by Source and, when no name is cached, fetches that registration through
        /// the ORM to cache its EntityName. Output is, for example, "ColorFlow: Totals", or "Rule:
        /// No Rule" when no name is found.
        /// </summary>
        public override string ToString()
        {
            
            var id = this.Source == ReportRuleSource.Rule ? ruleId :
                this.Source == ReportRuleSource.IconFlow ? this.iconFlowId : this.colorFlowId;
            if (String.IsNullOrEmpty(this.ruledisplayName) && !String.IsNullOrEmpty(id))
            {
                TorveNor.Data.ORMapper.ORM<ElementRegistration> orm = new TorveNor.Data.ORMapper.ORM<ElementRegistration>();
                var reg = orm.Fetch(id, false);
                if (reg != null)
                {
                    this.ruledisplayName = reg.EntityName;
                }
            }
            return $"{this.Source}: {(String.IsNullOrEmpty(this.ruledisplayName) ? "No Rule" : this.ruledisplayName)}";
        }

        /// <summary>
        /// Each source needs its own id set; a missing id is Fatal and names the property to
        /// highlight.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> retVal = new List<ValidationIssue>();

            if (this.Source == ReportRuleSource.Rule && String.IsNullOrEmpty(this.RuleId))
            {
                retVal.Add(new ValidationIssue(this, "Rule must be specified", "", BreakLevel.Fatal, nameof(RuleId)));
            }
            if (this.Source == ReportRuleSource.ColorFlow && String.IsNullOrEmpty(this.ColorFlowId))
            {
                retVal.Add(new ValidationIssue(this, "Color Rule must be specified", "", BreakLevel.Fatal, nameof(ColorFlowId)));
            }
            if (this.Source == ReportRuleSource.IconFlow && String.IsNullOrEmpty(this.IconFlowId))
            {
                retVal.Add(new ValidationIssue(this, "Icon Rule must be specified", "", BreakLevel.Fatal, nameof(IconFlowId)));
            }

            // Added when Source is IconFlow, or whenever ImageInfo is set, even with Source Rule.
            // It is a Warning, not Fatal.
            if (source == ReportRuleSource.IconFlow || this.ImageInfo != null)
            {
                retVal.Add(new ValidationIssue(this, "Icon Type must be set to Image on the Report Viewer", "", BreakLevel.Warning));
            }
                
            return retVal.ToArray();
        }

        /// <summary>
        /// Collects the registration this rule refers to so it can be exported with the report.
        /// Existence is checked first through the cached RuleExists or FlowExists.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            List<IORMEntity> result = new List<IORMEntity>();
            DynamicORM orm = new DynamicORM();
            
            if (this.Source.Equals(ReportRuleSource.Rule))
            {
                if (this.RuleExists)
                {
                    result.Add(orm.Fetch(typeof(ElementRegistration), this.RuleId, false, false));
                }
            }
            else if (this.Source.Equals(ReportRuleSource.ColorFlow) || this.Source.Equals(ReportRuleSource.IconFlow))
            {
                if (this.FlowExists)
                {
                    string id = null;
                    // Mirrors the id choice in FlowExists, so the flow exported is the one whose
                    // existence was checked.
                    if (this.ColorFlowId != null && this.Source != ReportRuleSource.IconFlow)
                    {
                        id = this.ColorFlowId;
                    }
                    else if (this.IconFlowId != null)
                    {
                        id = this.IconFlowId;
                    }

                    result.Add(orm.Fetch(typeof(ElementRegistration), id, false, false));
                }
            }

            // Returns an empty array rather than null when nothing was added.
            return result.Count > 0 ? result.ToArray() : new IORMEntity[0];
        }

        public string Descriptor
        {
            // Delegates to ToString, so reading it may trigger a registration fetch.
            get { return ToString(); }
        }

    }
    /// <summary>
    /// One row of the input binding editor: the element input name, which is read-only in the
    /// editor, and the report field chosen for it.
    /// </summary>
    [Writable]
    public class ReportRuleColorBinding
    {
        [WritableValue]
        [ReadonlyEditor]
        [PropertyClassification(10, "Rule Input", "Binding")]
        public string InputName { get; set; }

        [PropertyHidden]
        public string[] AvailableFields { get; set; }

        [SelectStringEditor(nameof(ReportRuleColorBinding.AvailableFields), TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(20, "Report Field", "Binding")]
        [WritableValue]
        public String FieldName { get; set; }

        public override string ToString()
        {
            // Formats as "InputName - FieldName" with invariant culture, for example "Amount -
            // Total".
            return Invariant($"{InputName} - {FieldName}");
        }
    }
}
