using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Any step that can have a "configuration flow" behind it should implement this interface to introduce these features.
    /// </summary>
    public interface IConfigurationStep: IStep, IDataConsumer
    {
        /// <summary>
        /// Should the property grid button and UI show up on this step in the flow designer, or some other indicator that it can be configured?
        /// </summary>
        /// <returns>TRUE if the UI should appear.</returns>
        bool ShowPropertyGrid();

        /// <summary>
        /// If the configuration flow displays, should it draw its own click zone, or should the source flow display the concealment button?  
        ///   The usual case is to maintain this as true, unless the step draws the flow as a solid element (no button).
        /// </summary>
        /// <returns>TRUE if the button should be drawn by us, FALSE if the button will be injected.</returns>
        bool HasConfigurationFlow();
        /// <summary>
        /// Returns the configuration flow ID, or NULL if you don't want to draw it.
        /// </summary>
        string GetConfigurationFlowId();

        /// <summary>
        /// Any data defintions that the configuration flow should offer up as defined data.  It is usually wise to offer up something here if the step has configuration data, because the
        /// mapping panel will otherwise try to infer the data from the step and may be unable to figure out how to do so.  This is especially true of constant mappings.
        /// The typical approach is to define this data as fields on the step.
        /// </summary>
        /// <returns>An array of data descriptions that should include your configuration data, or null</returns>
        DataDescription[] GetConfigurationDataDefinitions();

        /// <summary>
        /// These are data descriptions for "non-exposed" inputs - i.e. inputs that come in from the host flow in non-configurable ways - though mappings.
        /// 
        /// The "non-exposed" inputs and ouputs would probably need to be defined in combination with a design pattern that ties the existing inputs and outputs into the flow.
        /// 
        /// These can be "self" or "parent".
        /// </summary>
        /// <returns>The definitions.</returns>
        DataDescription[] GetAnchorDataDefinitions();

        /// <summary>
        /// The current configuration data of the configuration flow.
        /// </summary>
        /// <returns>Returns the current configuration data.</returns>
        DataPair[] GetConfigurationData();

        /// <summary>
        /// Provides for the current configuration data to be set on the configuration flow, try to map the data that came in the from the step as best you can.
        /// </summary>
        /// <param name="data">The configuration data for the configuration flow.</param>
        void SetConfigurationData(DataPair[] data);

        /// <summary>
        /// This allows for the configuration step to set the desired width of the configuration flow that will be displayed,  The width is always fit to aspect ratio unless you specfiy height in the behavior.
        /// </summary>
        /// <returns></returns>
        int? GetDefaultConfigurationFlowWidth();
    }
}
