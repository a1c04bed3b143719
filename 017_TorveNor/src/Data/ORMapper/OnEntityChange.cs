/*
 * Declares a generic callback that receives an entity's id and the entity.
 */
namespace TorveNor.Data.ORMapper
{
    public delegate void OnEntityChange<T>(string id, T entity);
}
