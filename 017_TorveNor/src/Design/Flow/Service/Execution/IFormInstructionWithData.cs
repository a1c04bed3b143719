/*
 * Exposes settable form data as a DataPair array.
 */
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Execution
{
	public interface IFormInstructionWithData
	{
		DataPair[] FormData { get; set; }
	}
}
