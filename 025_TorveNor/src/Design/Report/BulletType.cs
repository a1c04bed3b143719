/*
 * Four bullet variants that pair Positive or Negative with More or Less.
 */
namespace TorveNor.Design.Report {
    public enum BulletType : int {
        PositiveMore = 0,
        PositiveLess = 1,
        NegativeMore = 2,
        NegativeLess = 3,
    }
}
