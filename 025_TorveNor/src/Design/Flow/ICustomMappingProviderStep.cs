using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// An interface that is used in "discovery" mode to discover
    /// the data for input/output mapping.
    /// </summary>
    internal interface ICustomMappingProviderStep
    {
        /// <summary>
        /// Used to discover input and output mapping data.
        /// </summary>
        IContextProvider GetCustomInputMappingContext();
        DataDescription[] GetCustomInputData(DataDescriptionType descriptionType);
    }
}
