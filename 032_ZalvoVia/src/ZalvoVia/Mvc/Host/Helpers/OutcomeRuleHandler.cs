/*
 * Wraps a form outcome rule group as a rule handler that yields a yes/no answer. The group
 * supplies the inputs and rule ids. RuleRunStarted clears the collected outputs, ProcessResults
 * appends each rule's results, and GetResult checks them once the run completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Helpers.Silverdark.Designers.Forms.Runtime;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{
    internal sealed class OutcomeRuleHandler : BaseFormRuleHandler
    {
        private FormOutcomeRuleGroup group;

        private List<DataPair> outcomeResults =new List<DataPair>();

        public OutcomeRuleHandler(FormOutcomeRuleGroup group)
        {
            if(group == null)
                throw new ArgumentNullException("group");

            this.group = group;
        }

        #region Base Abstract Implementation

        public override FormCustomRuleInput[] Inputs
        {
            get
            {
                return ((IFormRule)group).RuleInputs;
            }
        }

        public String OutcomePath
        {
            get { return group.OutcomePath; }
        }

        public override string[] RulesToRun
        {
            get
            {
                    // An empty rule list is reported as null rather than as an empty array.
                    if (ArrayUtilities.IsEmpty(group.Rules))
                    {
                        return null;
                    }

                    return (from r in @group.Rules select r.RuleId).ToArray();
            }
        }

        /// <summary>
        /// The base result field keeps only this call's results, while outcomeResults gathers every
        /// rule of the current run.
        /// </summary>
        public override void ProcessResults(string flowTrackingId, string ruleid, DataPair[] results)
        {
            result = results;
            outcomeResults.AddRange(results);
        }

        public override void RuleRunStarted()
        {
            outcomeResults.Clear();
        }

        #endregion


        /// <summary>
        /// Returns false until the state is Completed. For example, outputs false, "yes" and true
        /// give true, but false and null give false.
        /// </summary>
        internal bool GetResult()
        {
            if(State == FormRuleHandlerState.Completed)
                return outcomeResults.FirstOrDefault(or => or.OutputValue != null && or.OutputValue is bool && (bool)or.OutputValue) != null;

            return false;
        }

    }
}
