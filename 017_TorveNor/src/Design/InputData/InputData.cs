using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.InputData
{
	/// <summary>
	/// This class is used as configuration data objects for the ConfigurationStorageService
	/// </summary>
    [Writable]
    public class InputData
    {
        /// <summary>
        /// Id of the element (flow or rule)
        /// For serialization
        /// </summary>
        [WritableValue]
        public string RelatedEntityId { get; set; }

        /// <summary>
        /// Data associate with the elements
        /// This data doesn't map to the context, changing this data won't update the context that's using it, they are 
        /// two different datasets
        /// </summary>
        [WritableValue]
        public DataPair[] Data { get; set; }
    }
}
