using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This interface defines what future entity behaviros should implement in order to be grabbable and useful within designer tools
    /// </summary>
    public interface IDesignerBehavior
    {
        /// <summary>
        /// The friendly name of the designer behavior.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Whether this behavior can be set as a trigger from a UI element.
        /// </summary>
        bool IsUserSettable { get; }

        /// <summary>
        /// The icon name to use for gallery elements.
        /// </summary>
        string CreateGalleryImage { get; }

        /// <summary>
        /// This designer behaviors category
        /// </summary>
        string Category { get; }

        /// <summary>
        /// Get the dynamic description
        /// </summary>
        /// <returns>the description</returns>
        string GetDescription();

        /// <summary>
        /// The name override for the object in the common service layer.
        /// </summary>
        string BaseEntityName { get; }
        /// <summary>
        /// The order in which to display the entiites on the list of choices when the behavior is selected.
        /// </summary>
        int DisplayOrder { get; }
    }

    /// <summary>
    /// This interface describes the contract for implementing behaviors for entity types.
    /// In addition to any functions, this interface requires the implementor to have an empty
    /// constructor, as the entities will build these based on the definitions inside the data store
    /// before building the rule instance.
    /// </summary>
    public interface IDesignerBehavior<T>: IDesignerBehavior
        where T: class
    {
        /// <summary>
        /// This method allows the behavior to alter an entity's declared scenario data
        /// </summary>
        /// <param name="entity">the entity to alter</param>
        /// <param name="inputData">the input data as found</param>
        /// <returns>the DataDescrition's that collectively represent the entity's inputs</returns>
        DataDescription[] ProcessInputDeclaration(T entity, DataDescription[] inputData);

        /// <summary>
        /// This method is called whenever a flow behavior is initially assigned so that a flow has a chance to do any dynamic processing of itself.
        /// </summary>
        /// <param name="entity"></param>
        void OnBehaviorAssigned(T entity);
    }
}
