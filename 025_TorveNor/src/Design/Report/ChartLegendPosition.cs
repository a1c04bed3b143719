/*
 * Legend placement on one of four compass sides, or Off.
 */
namespace TorveNor.Design.Report {
    public enum ChartLegendPosition : int {
        North = 0,
        South = 1,
        East = 2,
        West = 3,
        Off = 4,
    }
}
