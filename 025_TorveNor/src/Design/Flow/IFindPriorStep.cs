/*
 * Finds the previous form step from current and previous flow and step tracking ids.
 */
namespace TorveNor.Design.Flow
{
    public interface IFindPriorStep
    {
        PreviousStepToRun FindPreviousFormStep(string flowTrackingId, string stepTrackingId, string prevFlowTrackingId, string prevStepTrackingId);
    }
}
