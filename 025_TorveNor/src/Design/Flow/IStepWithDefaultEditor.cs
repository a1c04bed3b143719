/*
 * Names a default editor class and supplies data pairs for it.
 */
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
	public interface IStepWithDefaultEditor
	{
        string DefaultEditorClass { get; }
        DataPair[] GetDefaultEditorData();
	}
}
