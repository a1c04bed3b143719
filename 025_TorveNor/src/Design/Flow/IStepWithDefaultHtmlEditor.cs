using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// This interface is used to specify a customized HTML editor for a step.
	/// </summary>
	public interface IStepWithDefaultHtmlEditor
	{
		/// <summary>
		/// HTML counterpart of IStepWithDefaultEditor, giving a class name plus its data pairs.
		/// </summary>
		string DefaultHtmlEditorClass { get; }
		DataPair[] GetDefaultHtmlEditorData();
	}
}
