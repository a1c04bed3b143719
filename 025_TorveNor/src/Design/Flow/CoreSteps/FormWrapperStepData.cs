/*
 * Holds an assignment id and a job schedule id as a pair, both marked for persistence through the
 * Writable attributes; the parameterless constructor leaves both null.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;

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
        { }
        public FormWrapperStepData(string assignmentId, string jobScheduleId)
        {
            this.AssignmentId = assignmentId;
            this.JobScheduleId = jobScheduleId;
        }
    }
}
