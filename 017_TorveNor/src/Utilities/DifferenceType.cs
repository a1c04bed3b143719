/*
 * Difference kinds: added, modified, removed, moved, or moved and modified.
 */
namespace TorveNor.Utilities
{
    public enum DifferenceType
    {
        Added,Modified,Removed,Moved,MovedAndModified
    }
}
