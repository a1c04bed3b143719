/*
 * Lists license tiers as ints; None is zero, the enum's default.
 */
namespace TorveNor
{
    public enum LicenseType : int
    {
        None = 0,
        Express = 1,
        Starter = 2,
        Professional = 3,
        Enterprise = 4,
    }
}
