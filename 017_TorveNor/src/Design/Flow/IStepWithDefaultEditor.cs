namespace TorveNor.Design.Flow
{
	#region Doc Updates
	/// <summary>
	/// A step that supports defaulting to a preferred editor upon being dropped onto the Flow Designer.  For example, on starting an 
	/// Application to handle a particular form.
	/// </summary>
	#endregion
	public interface IStepWithDefaultEditor
	{
		/// <summary>
		/// Class name of the editor opened when the step is dropped on the flow.
		/// </summary>
		string DefaultEditorClass { get; }
		ServiceLayer.Services.ContextData.DataPair[] GetDefaultEditorData();
	}
}
