/*
 * Tri-state setting: defer to the default, or explicitly yes or no.
 */
namespace TorveNor.Design.Flow
{
    public enum ClearDataOnException
    {
        UseDefault,
        Yes,
        No
    }
}
