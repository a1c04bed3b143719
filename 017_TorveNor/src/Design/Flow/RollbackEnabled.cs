/*
 * Rollback switch; UseDefault is 0, so an unset field of this type means default.
 */
namespace TorveNor.Design.Flow
{
    public enum RollbackEnabled
    {
        UseDefault = 0, // * default
        Yes = 1,
        No = 2,
    }
}
