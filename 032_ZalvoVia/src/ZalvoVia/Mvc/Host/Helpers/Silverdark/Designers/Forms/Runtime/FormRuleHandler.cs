/*
 * Declares the handler states Waiting, Completed and Failed, and a handler contract that lists the
 * rules to run and their inputs, is notified when a run starts, and receives result pairs per flow
 * tracking id and rule id.
 */
using System;
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using ZalvoVia.Mvc.Host.Helpers;


namespace ZalvoVia.Mvc.Host.Helpers.Silverdark.Designers.Forms.Runtime
{
    public enum FormRuleHandlerState
    {
        Waiting,
        Completed,
        Failed
    }

    public interface IFormRuleHandler
    {
        string Id { get; }
        FormCustomRuleInput[] Inputs { get; }
        FormRuleHandlerState State { get; set; }
        void RuleRunStarted();
        string Error { get; set; }
        String[] RulesToRun { get; }
        void ProcessResults(string flowTrackingId, String ruleId, DataPair[] results);
        bool IsBlocking { get; }
    }
}
