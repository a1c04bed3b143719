/*
 * Four bullet kinds pairing positive or negative with more or less.
 */
namespace TorveNor.Design.Report
{
    public enum BulletType 
    {
        PositiveMore,
        PositiveLess,
        NegativeMore,
        NegativeLess
    }
}
