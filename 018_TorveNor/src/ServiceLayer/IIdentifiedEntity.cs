/*
 * Entity that reports its identifier as a string.
 */
namespace TorveNor.ServiceLayer
{
    public interface IIdentifiedEntity
    {
        string GetEntityId();
    }
}
