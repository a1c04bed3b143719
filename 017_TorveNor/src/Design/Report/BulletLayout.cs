/*
 * Horizontal or vertical orientation for a bullet chart.
 */
namespace TorveNor.Design.Report
{
    public enum BulletLayout
    {
        Horizontal, Vertical
    }
}
