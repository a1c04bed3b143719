namespace TorveNor.Design.Flow
{
	#region Doc Updates
	/// <summary>
	/// An interface that signals to the serializer when starting an copying to runtime cache, that <see cref="FlowElement.LoadComplete"/> should be called.
	/// </summary>
	#endregion
	public interface IFlowLoadComplete
    {
        /// <summary>
        /// Called once the element has been fully loaded, before it is used from the runtime cache.
        /// </summary>
        void LoadComplete();
    }
}
