/*
 * Entity that exposes a delegation object and get or set access by name.
 */
namespace TorveNor.ServiceLayer
{
    public interface IDelegatedEntity
    {
        object GetEntityDelegation();

        object this[string name]
        {
            get;
            set;
        }
    }
}
