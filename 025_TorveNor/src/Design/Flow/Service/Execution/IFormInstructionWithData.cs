using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Execution
{
	// Implement this interface on form instructions to provide a clean way of marshalling default data out to the UI layer.
	public interface IFormInstructionWithData
	{
		/// <summary>
		/// Settable so default data can be assigned before the instruction goes out.
		/// </summary>
		DataPair[] FormData { get; set; }
	}
}
