/*
 * Default editors for flow steps: initialized with a flow session and display data, then submitted
 * for a bool result; variants submit through a callback or run their own UI.
 */
using System;
using System.Windows;
using NorbeTix.UI.Contexts;
using TorveNor.Design.Flow;

namespace NorbeTix.UI.Core
{
    public interface IFlowStepDefaultEditor
    {
        void Initialize(string flowSessionId, StepDisplayData displayData);
        bool Submit();
    }

    public interface IFlowStepDefaultEditorCustomSubmit
    {
        void Submit(ISilverContext context, object quickAddContext, string buttonKey, UIElement view, Action<bool, bool> callback);
    }

    public interface IFlowStepDefaultEditorCustomUI : IFlowStepDefaultEditor
    {
        void Execute(ISilverContext context, object quickAddContext);
    }
}
