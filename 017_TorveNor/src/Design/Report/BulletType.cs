/*
 * Bullet chart types that combine positive or negative with more or less.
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
