/*
 * Pie chart label placement: Inside (0, the default) or Outside.
 */
namespace TorveNor.Design.Report {
    public enum PieLabelPosition : int {
        Inside = 0,
        Outside = 1,
    }
}
