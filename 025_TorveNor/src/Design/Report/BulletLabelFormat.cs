/*
 * Bullet chart label format: Number (0, the default) or Percent.
 */
namespace TorveNor.Design.Report {
    public enum BulletLabelFormat : int {
        Number = 0,
        Percent = 1,
    }
}
