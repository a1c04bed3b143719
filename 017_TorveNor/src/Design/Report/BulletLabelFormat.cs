/*
 * Whether bullet chart labels show plain numbers or percentages.
 */
namespace TorveNor.Design.Report
{
    public enum BulletLabelFormat
    {
        Number,
        Percent
    }
}
