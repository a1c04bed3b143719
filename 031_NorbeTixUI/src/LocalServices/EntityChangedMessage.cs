namespace NorbeTix.UI.LocalServices
{
    /// <summary>
    /// A message describing a change to an entity. Listeners of the Navigation/FolderBus will be interested in
    /// these because they can help folders reevaluate their Dynamic Descriptions and Dynamic Icons.
    /// </summary>
    public class EntityChangedMessage
    {
        /// <summary>
        /// Gets or sets the Folder Id that the entity changed on.
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// Gets or sets the id of the entity that was changed.
        /// </summary>
        public string EntityId { get; set; }

        /// <summary>
        /// Gets or sets the class name of the entity that was changed.
        /// </summary>
        public string EntityClassName { get; set; }
    }
}
