/*
 * Groups a flow tracking id, a step tracking id and their step.
 */
namespace TorveNor.Design.Flow
{
    public class PreviousStepToRun
    {
        public string FlowTrackingId { get; set; }
        public string StepTrackingId { get; set; }
        public FlowStep Step { get; set; }
    }
}
