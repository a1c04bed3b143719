/*
 * Distinguishes production, debugger and unit test contexts.
 */
namespace TorveNor.Design.Flow
{
	public enum OutputPathBehavior
	{
		InProduction,
		InDebugger,
		InUnitTests
	}
}
