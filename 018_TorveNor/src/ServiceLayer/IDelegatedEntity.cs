/*
 * Entity exposing a delegation object and a string-keyed get/set indexer.
 */
namespace TorveNor.ServiceLayer
{
    public interface IDelegatedEntity
    {
        object GetEntityDelegation();

        object this[string name] {get; set; }
    }
}
