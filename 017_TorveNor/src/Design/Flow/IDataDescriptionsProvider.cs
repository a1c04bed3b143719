using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Provides data descriptions, for all data or for a given step.
    /// </summary>
    public interface IDataDescriptionsProvider
    {
        /// <summary>
        /// Returns the data descriptions of the given type across the whole flow.
        /// </summary>
        DataDescription[] GetAllDataDescriptions(DataDescriptionType ddType);

        /// <summary>
        /// includeSelfData decides whether the step's own data is added to the descriptions.
        /// </summary>
        DataDescription[] GetDataDescriptionsForStep(string stepId, DataDescriptionType ddType, bool includeSelfData);

        /// <summary>
        /// Searches the descriptions visible to a step by a criteria string and returns name/value
        /// pairs.
        /// </summary>
        DataPair[] SearchDataDescriptions(string stepId, string criteria, DataDescriptionType ddType);
    }
}
