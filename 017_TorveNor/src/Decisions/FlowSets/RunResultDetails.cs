/*
 * Detail levels 0 to 4, from None up to All; None is the default.
 */
namespace Decisions.FlowSets
{
    public enum RunResultDetails
    {
        None = 0,
        Header = 1,
        HeaderWithAllTrue =2 ,
        HeaderWithAllFalse = 3,
        All = 4
    }
}
