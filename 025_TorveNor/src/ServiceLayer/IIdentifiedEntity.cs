/*
 * Entity that can report its identifier as a string.
 */
namespace TorveNor.ServiceLayer {
    public interface IIdentifiedEntity {
        string GetEntityId();
    }
}
