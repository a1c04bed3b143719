/*
 * Extends IPlatformEntity with a string EntityId that can be both read and set.
 */
namespace TorveNor.ServiceLayer
{
    public interface IPlatformEntityWithIDField : IPlatformEntity
    {
        string EntityId { get; set;}
    }
}
