/*
 * A SQL statement paired with a settable ORMCommandSequence.
 */
namespace TorveNor.Data.ORMapper
{
    public interface ISequentialSqlStatement
    {
        ORMCommandSequence Sequence { get; set; }
    }
}
