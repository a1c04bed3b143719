/*
 * Holds the data kept with a running form wrapper step. The two properties marked WritableValue
 * carry the assignment and job schedule ids, and FormClosed reads AssignmentId to decide which
 * lock to release.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    public class FormWrapperStepData
    {
        [WritableValue]
        public string AssignmentId { get; set; }
        [WritableValue]
        public string JobScheduleId { get; set; }

        public FormWrapperStepData()
        {
        }

        public FormWrapperStepData(string assignmentId, string jobScheduleId)
        {
            this.AssignmentId = assignmentId;
            this.JobScheduleId = jobScheduleId;
        }

    }
}
