/*
 * Adapts a form data flow to the form rule handler base. The flow supplies the inputs, a single
 * rule id and the blocking flag. ProcessResults stores the returned data pairs, and GetData later
 * maps them onto form data names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Helpers.Silverdark.Designers.Forms.Runtime;
using TorveNor.ServiceLayer.Services.ContextData;

namespace ZalvoVia.Mvc.Host.Helpers
{
    internal sealed class DataFlowHandler : BaseFormRuleHandler
    {
        private FormDataFlow flow;

        public DataFlowHandler(FormDataFlow flow)
        {
            if (flow == null)
                throw new ArgumentNullException("flow");

            this.flow = flow;
        }

        public override FormCustomRuleInput[] Inputs
        {
            get
            {
                return flow.FlowInputs;
            }
        }

        public override string[] RulesToRun
        {
            get
            {
                return new[] { flow.FlowId };
            }
        }

        /// <summary>
        /// Keeps only the latest results, replacing any earlier ones; the tracking id and rule id
        /// are not used.
        /// </summary>
        public override void ProcessResults(string flowTrackingId, string ruleId, DataPair[] results)
        {
            result = results;
        }

        /// <summary>
        /// Returns an empty array until the base State is Completed. Each output that is present,
        /// not ignored and has a FormDataName yields one pair, matched to a result by name ignoring
        /// case. For example, an output with OutputName "Total" and FormDataName "OrderTotal" plus
        /// a result "total" = 42 gives ("OrderTotal", 42). An unmatched output still yields a pair,
        /// with a null value.
        /// </summary>
        internal System.Tuple<string, object>[] GetData()
        {
            //No results were processed yet
            if (State != FormRuleHandlerState.Completed)
                return new System.Tuple<string, object>[0];

            var dataToSetOut = new List<System.Tuple<string, object>>();

            var outputs = flow.FlowOutputs ?? new FormDataFlowOutput[0];

            for (int i = 0; i < outputs.Length; i++)
            {
                var output = outputs[i];

                if (output == null || output.Ignore || string.IsNullOrWhiteSpace(output.FormDataName))
                {
                    continue;
                }

                var res      = result ?? new DataPair[0];
                var matching = res.FirstOrDefault(dp => dp != null && string.Equals(dp.Name, output.OutputName, StringComparison.OrdinalIgnoreCase));

                object outData = matching == null ? null : matching.OutputValue;

                dataToSetOut.Add(new System.Tuple<string, object>(output.FormDataName, outData));
            }

            return dataToSetOut.ToArray();
        }
        public override bool IsBlocking
        {
            get
            {
                return flow.IsBlocking;
            }
        }
    }
}
