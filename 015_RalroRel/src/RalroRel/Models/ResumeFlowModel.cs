/*
 * Identifies a flow to resume by its instance id and flow tracking id.
 */
namespace RalroRel.Models
{
    public class ResumeFlowModel
    {
        public string InstanceId { get; set; }
        public string FlowTrackingId { get; set; }
    }
}
