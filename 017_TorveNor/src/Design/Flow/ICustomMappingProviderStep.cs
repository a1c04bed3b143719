using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A step that provides its own input mapping context and input data.
    /// </summary>
    internal interface ICustomMappingProviderStep
    {
        /// <summary>
        /// Returns the context provider for the custom input mappings.
        /// </summary>
        IContextProvider GetCustomInputMappingContext();

        /// <summary>
        /// Returns the custom input data of the given description type.
        /// </summary>
        DataDescription[] GetCustomInputData(DataDescriptionType descriptionType);
    }
}
