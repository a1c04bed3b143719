namespace TorveNor.ServiceLayer.Services.ConfigurationStorage;

using Design.Flow.Service.Debugging;
using Design.Properties;
using ServiceLayer.Actions.Common;
using ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

[DataContract]
public class AddFlowUnitTest : EditProviderAction
{
    private readonly string flowId;
    private readonly Log log = new Log(typeof(AddFlowUnitTest));

    public AddFlowUnitTest(string flowId)
        : base("Add Unit Test", "Adds Unit Test for this Flow", "Run [Advanced]")
    {
        this.flowId = flowId;
        OkActionName = "ADD TEST";
        CancelActionName = null;
    }

    public override string GetContextID()
    {
        // A new context provider is built on every call; it is unregistered again only by the
        // handler hooked below.
        var ctxProvider = FlowDebugService.Instance.CreateContextForAddUnitTest(UserContextHolder.GetCurrent(), flowId);
        ctxProvider.BeforeEditComplete += BeforeProviderEditCompleted;
        var contextId = ContextProviderRegistration.RegisterContext(ctxProvider);
        this.log.Debug("Add Unit Test Context Provider registered with context id = {0}.", contextId);
        return contextId;
    }

    /// <summary>
    /// Runs before the edit finishes; the test is stored only on OK, but the provider is
    /// unregistered for any result.
    /// </summary>
    private void BeforeProviderEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
    {
        var dyn = sender as DynamicObjectContextProvider;
        if (dyn == null)
            throw new ArgumentException("DynamicObjectContextProvider must be passed in on sender.", nameof(sender));
        try
        {
            if (args.Result == EditCompleteType.Saved)
            {
                FlowDebugService.Instance.AddUnitTestFromContext(UserContextHolder.GetCurrent(), flowId, dyn);
            }
        }
        finally
        {
            ContextProviderRegistration.UnregisterProvider(dyn.ContextID);
        }
    }
}
