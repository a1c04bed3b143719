/*
 * Looks up the previous form step to run from the current and previous flow and step tracking ids.
 */
namespace TorveNor.Design.Flow
{
    public interface IFindPriorStep
    {
        PreviousStepToRun FindPreviousFormStep(string flowTrackingId, string stepTrackingId, string prevFlowTrackingId, string prevStepTrackingId);
    }
}
