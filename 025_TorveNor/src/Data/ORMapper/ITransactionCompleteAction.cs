/*
 * A single parameterless Run callback for transaction completion.
 */
namespace TorveNor.Data.ORMapper
{
    public interface ITransactionCompleteAction
    {
        void Run();
    }
}
