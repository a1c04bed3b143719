/*
 * Lets an object act on the StepCreationInfo passed to Handle.
 */
namespace TorveNor.Design.Flow
{
	public interface IHandlesCreationInfo
	{
		void Handle(StepCreationInfo info);
	}
}
