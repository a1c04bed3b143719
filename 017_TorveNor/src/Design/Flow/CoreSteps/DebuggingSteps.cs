/*
 * Provides static debugging methods registered as flow steps. One renders the data pairs of the
 * current engine's last flow state into a string. The other adds that string as a comment under a
 * given name.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Flow.CoreSteps
{
    [ShapeImageAndColorProvider(null, "flow step images|output_data.svg")]
    [AutoRegisterMethodsOnClass(true, "Flow Management", "Debugging")]
    public static class DebuggingSteps
    {
        public static string OutputData(bool outputValue = true, bool outputType = false, bool includeTopLevelData = false)
        {
            FlowStateData data = FlowEngine.CurrentEngine.CurrentTrackingData.LastFlowStateData;
            System.IO.StringWriter tw = new System.IO.StringWriter();
            StringUtils.OutputValues(tw, data.ToDataPairs());
            return tw.ToString();
        }
        public static void OutputDataToCurrentFolder(string name = "All Data", bool outputValue = true, bool outputType = false, bool includeTopLevelData = false)
        {
            // The flags are passed through unchanged to OutputData, and name becomes the comment's
            // title.
            InfrastructureStepMethods.AddComment(name, OutputData(outputValue, outputType, includeTopLevelData));
        }
    }
}
