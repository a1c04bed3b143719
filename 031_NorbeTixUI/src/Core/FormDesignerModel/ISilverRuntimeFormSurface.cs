/*
 * Runtime operations a running form uses: choosing an outcome path, closing with a dialog result,
 * starting a flow, reading current data and raising component events.
 */
using TorveNor.Design.Flow.Service.Execution;
using System.Collections.Generic;
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverRuntimeFormSurface
    {
        /// <summary>
        /// runValidation defaults to true, so callers that omit it request validation.
        /// </summary>
        void SelectPath(string outcomePath, bool runValidation = true);
        void Close(bool? dialogReslt);
        void Run(string flowId);
        bool IsRunningFromFlow { get; }
        string FlowTrackingId { get; }
        BaseFormInSessionInstruction CurrentInstruction { get; }
        void ProvidedValueChanged(ISilverFormComponent component);

        Dictionary<string, object> GetCurrentData(params string[] paths);

        object GetCurrentInputData(string dataName);
        void RaiseEvents(ISilverFormComponent component, params SilverFormEvent[] events);
    }
}
