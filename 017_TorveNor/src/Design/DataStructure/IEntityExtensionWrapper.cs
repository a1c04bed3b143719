using TorveNor.ServiceLayer;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// This is the interface that Extension managers will use to inegrate
    /// entities into the extension framework
    /// </summary>
    public interface IEntityExtensionWrapper
    {
        /// <summary>
        /// Entity and its extension data are a pair and should be set together.
        /// </summary>
        AbstractEntity Entity { get; set; }
        AbstractEntityExtensionData EntityExtensionData { get; set; }
    }
}
