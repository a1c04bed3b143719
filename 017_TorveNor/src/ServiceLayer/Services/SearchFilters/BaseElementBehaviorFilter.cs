/*
 * Search filters that keep only element registrations whose behavior type appears in a list of
 * type names. BaseElementBehaviorFilter applies the test twice. Apply adds an AND set with an
 * in-list condition on the primary table's behavior_type column to the query, and
 * IsAvailableInResults repeats the test in memory on an ElementRegistration. Each subclass fixes
 * the list to the full name of one behavior class, so the stored behavior_type must hold exactly
 * that name. In the base class, ModifiesDatabaseQuery returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Design.Flow;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Report;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class BaseElementBehaviorFilter : IEntitySearchOnServerFilter
    {
        /// <summary>
        /// Virtual and settable, so a subclass or caller may replace the list after construction;
        /// Apply and IsAvailableInResults read it on every call.
        /// </summary>
        public virtual string[] BehaviorTypeNames { get; set; }

        /// <summary>
        /// params lets a filter be built from one name or several; called with none, the list is
        /// empty rather than null.
        /// </summary>
        public BaseElementBehaviorFilter(params string[] behaviorTypeName)
        {
            BehaviorTypeNames = behaviorTypeName;
        }

        /// <summary>
        /// Non-registrations and an empty list both give false, so a filter with no names accepts
        /// nothing in memory. Names are compared with ordinary case-sensitive string equality.
        /// </summary>
        public virtual bool IsAvailableInResults(AbstractEntity entity)
        {
            ElementRegistration registration = entity as ElementRegistration;
            if (registration == null)
                return false;
            if (BehaviorTypeNames != null && BehaviorTypeNames.Length > 0 && BehaviorTypeNames.Contains(registration.BehaviorType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With an empty name list, GetWhereConditions returns no conditions and the AND set added
        /// here holds nothing.
        /// </summary>
        public virtual void Apply(CompositeSelectStatement statement)
        {
            //Apply all the behavior type filter to the main table
            statement.WhereConditions.WhereConditions.Add(
                        new AndWhereSet(
                            GetWhereConditions(statement.PrimaryTable.AliasName)
                        ));
        }

        /// <summary>
        /// The column is qualified by the table alias; for example, alias "e" names the column
        /// "e.behavior_type", which is matched against every listed name.
        /// </summary>
        protected WhereCondition[] GetWhereConditions (String tableName)
        {
            if (this.BehaviorTypeNames == null || this.BehaviorTypeNames.Length == 0)
                return new WhereCondition[0];
            FieldInListCondition fieldInListCondition = new FieldInListCondition(String.Format("{0}.behavior_type", tableName));
            fieldInListCondition.Values.AddRange(this.BehaviorTypeNames);

            return new WhereCondition[] { fieldInListCondition };
        }

        public virtual bool ModifiesDatabaseQuery(CompositeSelectStatement statement)
        {
            return true;
        }
    }


    /// <summary>
    /// Each subclass below passes the Type.FullName of one behavior class, so the match depends on
    /// that exact namespace-qualified name. Renaming or moving the class changes which rows the
    /// filter matches.
    /// </summary>
    public class ConverterFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        public ConverterFlowBehaviorFilter() : base(typeof(ConverterFlowBehavior).FullName)
        {
        }
    }   

    public class ReportInlinefieldFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        public ReportInlinefieldFlowBehaviorFilter() : base(typeof(ReportInlinefieldFlowBehavior).FullName)
        {
        }
    }

    public class FormRuleBehaviorFilter : BaseElementBehaviorFilter
    {
        public FormRuleBehaviorFilter() : base(typeof(FormRuleBehavior).FullName)
        {
        }
    }

    public class UnitTestRuleBehaviorFilter : BaseElementBehaviorFilter
    {
        public UnitTestRuleBehaviorFilter() : base(typeof(UnitTestRuleBehavior).FullName)
        {
        }
    }

    public class RuleUnitTestRuleBehaviorFilter : BaseElementBehaviorFilter
    {
        public RuleUnitTestRuleBehaviorFilter() : base(typeof(RuleUnitTestRuleBehavior).FullName)
        {
        }
    }

    public class FlowUnitTestRuleBehaviorFilter : BaseElementBehaviorFilter
    {
        public FlowUnitTestRuleBehaviorFilter() : base(typeof(FlowUnitTestRuleBehavior).FullName)
        {
        }
    }
    
    public class MatrixRuleUnitTestRuleBehaviorFilter : BaseElementBehaviorFilter
    {
        public MatrixRuleUnitTestRuleBehaviorFilter() : base(typeof(MatrixRuleUnitTestRuleBehavior).FullName)
        {
        }
    }

    public class EvaluateRuleFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        public EvaluateRuleFlowBehaviorFilter() : base(typeof(EvaluateRuleFlowBehavior).FullName)
        {
        }
    }

    public class NotificationFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        public NotificationFlowBehaviorFilter() : base(typeof(NotificationFlowBehavior).FullName)
        {
        }
    }

    public class SendNotificationFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        public SendNotificationFlowBehaviorFilter() : base(typeof(SendNotificationFlowBehavior).FullName)
        {
        }
    }

    public class ReplaceStringFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        public ReplaceStringFlowBehaviorFilter() : base(typeof(ReplaceStringFlowBehavior).FullName)
        {
        }
    }

    public class FormAssignmentHandlerFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        public FormAssignmentHandlerFlowBehaviorFilter() : base(typeof(FormAssignmentHandlerFlowBehavior).FullName)
        {
        }
    }

    public class ReportOutputFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        public ReportOutputFlowBehaviorFilter() : base(typeof(ReportOutputFlowBehavior).FullName)
        {
        }
    }

    public class ExportedReportFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        public ExportedReportFlowBehaviorFilter() : base(typeof(ExportedReportFlowBehavior).FullName)
        {
        }
    }
}
