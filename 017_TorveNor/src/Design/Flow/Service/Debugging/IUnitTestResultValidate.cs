/*
 * Yields a UnitTestBreak computed against an untyped object it is given.
 */
using TorveNor.Design.Flow.Service.Debugging;

namespace TorveNor.Design.Flow.Service.Debugging
{
    public interface IUnitTestResultValidate
    {
        UnitTestBreak GetUnitTestBreakAgainst(object p);
    }
}
