/*
 * Form-level data: outbound scenario names, custom and general input data, output scenarios and
 * data flows, plus a notice when an outcome is renamed.
 */
using System.Xml.Serialization;
using TorveNor.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// Additional settings a typical form may have
    /// </summary>
    public interface ISilverForm
    {
        string[] OutboundScenarioNames { get; }

        FormInputDataDescription[] CustomInputData { get; }

        Forms.FormDataFlow[] DataFlows { get; }

        DataDescription[] InputData { get; }
        OutcomeScenarioData[] OutputData { get; }

        void OutcomeNameChanged(string oldName, string newName);
    }
}
