using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    ///     This interface will allow additional entities to be deleted when an entity is deleted.
    ///     
    ///     This is the recommended way to deal with cascading deletions.
    /// </summary>
    public interface ICascadeDeleteEntity
    {
        ///<summary>
        ///     This returns the entities that should be deleted when the owning entity is deleted.
        ///     
        ///     This will delete the entity and then recursively delete all of its owned child entities.
        ///      
        ///     This is often used with DelegatedEntities, in which case you should pass in the inner entity, not the delegated entity.
        ///     (Your descendant entity classes, which inherit from TableBase, are what you use for passing around entities in Form, Page, Rule, etc....)
        ///     Using the delegated entity could lead to StackOverflow.
        ///
        ///     Please see SessionPageData.cs for an example of what this should look like in practice. This entity has another entity it is dependant on,
        ///     so when this entity is deleted via normal Delete stack mechanisms, this entity will cascade that deletion to its descendent entity.
        ///</summary>
        IORMEntity[] GetEntitiesToDelete();

        /// <summary>
        /// Like GetEntitiesToDelete() but instead soft-deletes entities that are safe to both delete and undelete.
        /// On its own this interface is not concerned with the concept of undelete.
        /// It's more like "GetEntitiesToIgnore".
        /// </summary>
        ILogicalDeleteEntity[] GetEntitiesToUndelete();
    }
}
