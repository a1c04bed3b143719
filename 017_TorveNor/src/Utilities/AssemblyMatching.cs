/*
 * Chooses whether to match on an assembly's simple name or on its full name.
 */
namespace TorveNor.Utilities
{
    public enum AssemblyMatching
    {
        AssemblyName,
        AssemblyFullName
    }
}
