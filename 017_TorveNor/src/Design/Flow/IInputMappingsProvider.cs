using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
	#region Doc Updates
	/// <summary>
	/// For internal use only.  This is the class that stores all the mappings for a particular <see cref="TorveNor.Design.Flow.Mapping.IDataConsumer"/>.
	/// </summary>
	#endregion
	internal interface IInputMappingsProvider : IInputDataProvider
    {
        /// <summary>
        /// Gets the input mapping object for a particular input.
        /// </summary>
        /// <param name="inputName"></param>
        /// <param name="stepId"></param>
        /// <returns></returns>
        IInputMapping GetInputMapping(string inputName, string stepId = null);

        /// <summary>
        /// Sets the input mapping object for a particular input.  This must be done before an <see cref="FlowElement.AfterDeserialize"/> is called.
        /// </summary>
        /// <param name="inputMapping"></param>
        /// <param name="stepId"></param>
        void SetInputMapping(IInputMapping inputMapping, string stepId = null);
    }
}
