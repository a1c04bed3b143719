/*
 * Whether pie labels are placed inside or outside.
 */
namespace TorveNor.Design.Report
{
    public enum PieLabelPosition
    {
        Inside, Outside
    }
}
