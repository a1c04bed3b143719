/*
 * Exposes one bool answer, WaitForCompletion, for waiting on completion.
 */
namespace TorveNor.Design.Flow
{
	public interface IAsyncStepWait
	{
		bool WaitForCompletion();
	}
}
