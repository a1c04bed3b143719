using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A step that provides data to display.
    /// </summary>
    public interface IDisplayStep : IStep
    {
        /// <summary>
        /// Returns the data to display for the given start data.
        /// </summary>
        DataPair[] GetDisplayData(StepStartData data);
    }
}
