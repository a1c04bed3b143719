/*
 * Bullet label format: a plain number or a percent.
 */
namespace TorveNor.Design.Report
{
    public enum BulletLabelFormat
    {
        Number,
        Percent
    }
}
