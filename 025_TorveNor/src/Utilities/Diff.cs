/*
 * Enumerates difference kinds, including moves, and two assembly-name matching modes.
 */
namespace TorveNor.Utilities
{
	public enum DifferenceType {
		Added = 0,
		Modified = 1,
		Removed = 2,
		Moved = 3,
		MovedAndModified = 4
	}
	public enum AssemblyMatching {
		AssemblyName,
		AssemblyFullName,
	}
}
