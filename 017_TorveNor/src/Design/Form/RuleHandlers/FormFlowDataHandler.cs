/*
 * Runs a flow inside a scoped variable context and keeps the server events that the flow left in
 * that context under a key built from this rule's Id. GetServerEvents exposes those events.
 * ProcessResults writes the mapped outputs into the surface data only when OutputDataToFormOutput
 * is set, and it never returns client events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using Welnotec.Components;

namespace TorveNor.Design.Form.RuleHandlers
{
    internal class FormFlowDataHandler : BaseFormRuleHandler, IFormRuleServerEventsProvider
    {
        private readonly FormFlowData formFlowData;


        /// <summary>
        /// Replaced after each execution and becomes null when the context holds no list of this
        /// type under the key.
        /// </summary>
        private SyncList<ControlValueChangedEventArgs> valueChangedEventArgsList = new SyncList<ControlValueChangedEventArgs>();
        public FormFlowDataHandler(FormSessionInfo info, FormFlowData formFlowData, IFormSessionSurface surface) : base(info, surface, formFlowData.FlowId)
        {
            this.formFlowData = formFlowData;
        }
        public IEnumerable<ControlValueChangedEventArgs> GetServerEvents()
        {
            // The list is not cleared, so repeated calls return the same events; when no list was
            // found the result is null.
            return valueChangedEventArgsList?.ToArray();
        }
        
        internal override DataPair[] ExecuteRuleOrFlow(DataPair[] dataPairs, string flowTrackingId, string stepTrackingId)
        {
            using (ScopedVariableContext ctx = new ScopedVariableContext())
            {
                DataPair[] toRet = base.ExecuteRuleOrFlow(dataPairs, flowTrackingId, stepTrackingId);

                // Read before the using block disposes the context.
                valueChangedEventArgsList = ctx.GetValue($"__SERVER_EVENTS_{formFlowData.Id}") as SyncList<ControlValueChangedEventArgs>;

                return toRet;
            }
        }

        public override IEnumerable<DecisionsFormInfoServerEvent> ProcessResults(DataPair[] result)
        {
            if (formFlowData.OutputDataToFormOutput)
            {
                FormDataFlowOutput[] outputs = formFlowData.FlowOutputs ?? Array.Empty<FormDataFlowOutput>();
                foreach (FormDataFlowOutput output in outputs)
                {
                    if (output == null || output.Ignore || String.IsNullOrWhiteSpace(output.FormDataName))
                    {
                        continue;
                    }
                    // Matched by output name ignoring case; an unmatched output writes null into
                    // the surface data.
                    object data = (result ?? Array.Empty<DataPair>()).FirstOrDefault(dp => dp != null && string.Equals(dp.Name, output.OutputName, StringComparison.OrdinalIgnoreCase))?.OutputValue;
                    Surface.SurfaceData[output.FormDataName] = data;
                }
            }
            // This handler only updates surface data and produces no client events.
            return Array.Empty<DecisionsFormInfoServerEvent>();
        }
    }
}
