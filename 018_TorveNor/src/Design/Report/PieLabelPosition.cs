/*
 * Places pie labels inside or outside.
 */
namespace TorveNor.Design.Report
{
    public enum PieLabelPosition
    {
        Inside, 
        Outside
    }
}
