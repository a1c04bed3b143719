/*
 * Extends IAssignmentHandler with form-response handling. GetResponseOutcomes lists outcome names,
 * and ProcessOutcome acts on one of them by name, optionally with a comment and files.
 * ProcessResponseDoesNotMatch sits beside the settable merged email subject, body and file
 * properties.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Assignments;

namespace TorveNor.Design.Form
{
    public interface IFormAssignmentHandler:IAssignmentHandler
    {
        void ProcessResponseDoesNotMatch(string from);
        string[] GetResponseOutcomes();
        NonFormResponsePath GetOutcomeByResponse(string responseSection);
        void ProcessOutcome(string outcomePathName);
        void ProcessOutcomeWithComment(string outcomePathName, string answer);
        void ProcessOutcomeWithCommentAndFile(string outcomePathName, string s, FileData[] fileDatas);
        IFormInstructionWithStepTrackingId Instruction { get; }
        FileData[] MergedFiles { get; set; }
        string MergedEmailSubjectWhenResponseDoesNotMatch { get; set; }
        string MergedEmailBodyWhenResponseDoesNotMatch { get; set; }

    }
}
