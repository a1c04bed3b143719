/*
 * Holds a rule choice for RuleFilter, plus the bindings from that rule's inputs to report fields.
 * Setting RuleId, or writing a nonzero value to UpdateRuleDataTrigger, reloads the rule's input
 * list from configuration storage and rebuilds the bindings. Any existing binding whose input name
 * still exists on the rule is kept. Reading RuleInputBindings refreshes each binding's
 * AvailableFields from the columns of ReportDefinition, so ReportDefinition should be set before
 * the bindings are read.
 */
using System;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Services.Core.ReportService.CustomReportFilters
{
    [Writable]
    [CategoryClassification(10, "Rule Information")]
    public class RuleFilterRule : INotifyPropertyChanged
    {
        [WritableValue]
        private string ruleId;

        [WritableValue]
        private ReportRuleColorBinding[] ruleInputBindings;

        public RuleFilterRule()
        {
        }

        [PropertyClassification(10, "Rule", "Rule Information")]
        [ElementRegistrationPickerEditor(ElementType.Rule)]
        public string RuleId
        {
            get { return this.ruleId; }
            set
            {
                // An unchanged id returns early, so re-assigning the same rule keeps its bindings
                // and raises no notice.
                if (this.ruleId == value) return;
                this.ruleId = value;
                OnPropertyChanged("RuleId");
                UpdateRuleInputBindings();
            }
        }

        [PropertyHidden]
        public ReportDefinition ReportDefinition { get; set; }

        [ArrayTypeEditor(disableAdd: true, disableDelete: true, disableEdit: false, disableMoveUpDown: true, sortOrder: ArraySortOrder.None)]
        [PropertyClassification(10, "Rule Inputs", "Rule Information")]
        public ReportRuleColorBinding[] RuleInputBindings
        {
            get
            {
                // The refresh runs only if at least one binding is non-null. Without a
                // ReportDefinition every binding gets an empty field list.
                if (
                    ruleInputBindings != null
                    && ruleInputBindings.Any(r => r != null)
                )
                {
                    var availableFields = ReportDefinition == null
                        ? new string[0]
                        : ReportDefinition.Columns.Select(c => c.FieldData.Name).ToArray();

                    foreach (var ruleInputBinding in ruleInputBindings)
                    {
                        if (ruleInputBinding == null)
                        {
                            continue;
                        }

                        ruleInputBinding.AvailableFields = availableFields;
                    }
                }

                return ruleInputBindings;
            }

            set
            {
                // The assigned value is not stored; only UpdateRuleInputBindings replaces the
                // array.
                OnPropertyChanged("RuleInputBindings");
            }
        }

        [PropertyClassification(11, "Update Rule Inputs", "Rule Information")]
        [PropertyEditor("NorbeTix.UI.Forms.UpdateRuleDataTriggerEditor, Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "UpdateRuleDataTriggerEditor")]
        public int UpdateRuleDataTrigger
        {
            get { return 0; }
            set
            {
                if (value != 0)
                    UpdateRuleInputBindings();
            }
        }

        private void UpdateRuleInputBindings()
        {
            var rule = EntityServiceHelper.GetByID<ElementRegistration>(
                ConfigurationStorageService.Instance,
                UserContextHolder.GetCurrent(),
                this.ruleId,
                false);
            // A missing registration, or one with no inputs, leaves an empty binding array.
            var ruleInputs = rule == null ? null : rule.InputData;
            // This reads through the getter, so the old bindings also get their AvailableFields
            // refreshed here.
            var oldInputs = this.RuleInputBindings ?? new ReportRuleColorBinding[0];
            // Example: old bindings are A (bound to field X) and B, and the rule's inputs are now
            // A and C. The result is A, still bound to X, then a new C; B is dropped. Order
            // follows the rule's inputs.
            this.ruleInputBindings = (ruleInputs ?? new DataDescription[0])
                .Select(dd =>
                {
                    var current = oldInputs.FirstOrDefault(oi => oi.InputName == dd.Name);
                    return current ?? new ReportRuleColorBinding()
                    {
                        InputName = dd.Name,
                    };
                })
                .ToArray();
            OnPropertyChanged("RuleInputBindings");
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged

        #region Methods

        public override string ToString()
        {
            if (RuleId != null)
            {
                // Looks the rule up with a system user context and shows its name, falling back to
                // the raw id when it is not found.
                var rule = ConfigurationStorageService.Instance.GetByID(new SystemUserContext(), RuleId);
                return string.Format("{0}", rule == null ? RuleId : rule.Name);
            }
            else
                return string.Format("Rule Not selected");
        }

        #endregion
    }
}
