/*
 * Lists three line-ending choices, with ordinal values 0 to 2.
 */
namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public enum LineFeedType
    {
        CarriageReturn,
        LineFeed,
        CarrageReturnLineFeed
    }
}
