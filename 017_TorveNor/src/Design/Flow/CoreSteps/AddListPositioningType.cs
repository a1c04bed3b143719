/*
 * Chooses whether an added item goes at the start or the end of the list.
 */
namespace TorveNor.Design.Flow.CoreSteps
{
    public enum AddListPositioningType
    {
        AddToBegining,
        AddToEnd
    }
}
