/*
 * Exposes a component id and its runtime data pairs for print export.
 */
using TorveNor.Design.Page.Layouts;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Page
{
	public interface IPrintExportEx
	{
		string ComponentId { get; }
		DataPair[] RuntimeData { get; }
	}
}
