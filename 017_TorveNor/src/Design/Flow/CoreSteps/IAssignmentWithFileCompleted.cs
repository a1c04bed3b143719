
/*
 * Callback that receives an assignment's id when that assignment completes.
 */
namespace TorveNor.Design.Flow.CoreSteps
{
    public interface IAssignmentWithFileCompleted
    {
        void OnAssignmentCompleted(string assignmentId);
    }
}
