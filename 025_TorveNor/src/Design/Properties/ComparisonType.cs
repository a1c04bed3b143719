/*
 * Comparison outcomes with signed values: Equals 0, Above 1, Below -1.
 */
namespace TorveNor.Design.Properties {
    public enum ComparisonType : int {
        Equals = 0,
        Above = 1,
        Below = -1,
    }
}
