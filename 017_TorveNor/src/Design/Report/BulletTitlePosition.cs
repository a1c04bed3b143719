/*
 * Whether a bullet chart title sits before or after it.
 */
namespace TorveNor.Design.Report
{
    public enum BulletTitlePosition
    {
        Before, After
    }
}
