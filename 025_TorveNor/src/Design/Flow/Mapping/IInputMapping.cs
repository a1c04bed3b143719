using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Mapping
{
    /// <summary>
    /// Writable is applied to the interface itself, so every implementing mapping carries this
    /// contract.
    /// </summary>
    [Writable()]
    public interface IInputMapping
    {
        /// <summary>
        /// The name, type name and list flag together describe the data this mapping fills.
        /// </summary>
        string InputDataName { get; set; }
        string InputDataTypeName { get; set; }
        bool InputDataIsList { get; set; }
        /// <summary>
        /// Resolves the value from the current flow state, given the expected type and whether an
        /// array is expected.
        /// </summary>
        object GetInputValue(IDataConsumer consumer, FlowStateData currentData,  DecisionsType expectedType, bool expectingArray, string valueName, object parentObject);

        /// <summary>
        /// Checks to see if this outcome use the parameters name
        /// </summary>
        /// <param name="name">The name of the data to be used/</param>
        /// <returns>True if it uses the data with the passed in name, False if not.</returns>
        bool UsesData(string name);

        /// <summary>
        /// This returns the what the name should be changed to.
        /// </summary>
        /// <param name="fromName">The current name of the output.</param>
        /// <param name="toName">The replacement name.</param>
        void ChangeDataName(string fromName, string toName);
    }

}
