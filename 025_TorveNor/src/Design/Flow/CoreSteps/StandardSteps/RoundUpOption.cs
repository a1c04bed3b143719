/*
 * Lists rounding direction choices. None is zero and so is the default.
 */
namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public enum RoundUpOption
    {
        None,
        AlwaysUp,
        AlwaysDown
    }
}
