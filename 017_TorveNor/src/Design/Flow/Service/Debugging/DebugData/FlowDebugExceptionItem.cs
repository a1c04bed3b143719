/*
 * Debug entry for an exception raised at a flow step. It is built either from a live Exception,
 * stamped with the current time, or from a message, stack trace and type name that were already
 * captured. The message also serves as the entity name. On top of the inherited actions it offers
 * an HTML details view, and as progress data it yields a single exception record for the step.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    public sealed class FlowDebugExceptionItem : FlowDebugDataItem, IFlowStepProgressData
    {
        /// <summary>
        /// Copies the exception's message, stack trace and full type name during construction, so
        /// the item keeps no reference to the Exception itself.
        /// </summary>
        public FlowDebugExceptionItem(FlowDebugData parent, string stepId, string stepTrackingId, Exception ex)
            : this(parent, DateUtilities.Now(), stepId, stepTrackingId, ex.Message, ex.StackTrace, ex.GetType().FullName)
        {
        }

        public FlowDebugExceptionItem(FlowDebugData parent, DateTime start, string stepId, string stepTrackingId, string exMessage, string exStackTrace, string exType)
            : base(exMessage, parent, stepId, stepTrackingId, start)
        {
            this.Message = exMessage;
            this.StackTrace = exStackTrace;
            this.ExceptionType = exType;
        }

        public string Message { get; private set; }
        public string StackTrace { get; private set; }
        public string ExceptionType { get; private set; }

        public override string GetEntityShortName()
        {
            return "Flow Exception";
        }

        public override string GetEntityDescription()
        {
            // Message and stack trace are separated by the platform newline; string concatenation
            // renders a null part as empty.
            return Message + Environment.NewLine + StackTrace;
        }

        public override BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var result = new List<BaseActionType>(base.GetEntityActions(userContext, types));

            // Missing input values are shown as an empty list rather than failing. Message and
            // stack trace are HTML-encoded before being put into the HTML.
            string displayString =
            $@"Name: <B>{System.Net.WebUtility.HtmlEncode(this.Name)}</B><BR/>
                Exception Message: <B>{System.Net.WebUtility.HtmlEncode(this.Message)}<B><BR/><BR/>                

                Input Values: <BR/>{AbstractFlowTrackingData.BuildDataDescription(this.InputValues ?? new DataPair[0])}<BR/><BR/>
                
                Exception Stack Trace: <B>{System.Net.WebUtility.HtmlEncode(this.StackTrace)}<B>                
                ";

            // The details action is added after the inherited actions, so it appears last.
            result.Add(new DisplayStringAction("*** Show Exception Details", null, displayString, true, true));

            return result.ToArray();
        }

        public IEnumerable<FlowStepProgressData> GetProgressData()
        {
            // Yields exactly one record per enumeration and uses this item's Id as the debugging
            // id, which ties the record to this entry.
            yield return new FlowStepExceptionData()
            {
                StepId = this.StepId,
                StepTrackingId = this.StepTrackingId,
                StepDebuggingId = this.Id,
                Start = this.Start,
                ExceptionMessage = this.Message,
                ExceptionStack = this.StackTrace
            };
        }
    }
}
