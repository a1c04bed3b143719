/*
 * Where slice text shows: not at all, on the slice, or beside it.
 */
namespace TorveNor.Design.Flow.Annotations
{
    public enum SliceTextDisplay
    {
        No,
        OnSlice,
        NextToSlice
    }
}
