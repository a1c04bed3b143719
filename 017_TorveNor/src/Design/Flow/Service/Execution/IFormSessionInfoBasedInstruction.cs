/*
 * Adds a form id, a form session id, startup events and a composite-controls flag to form data.
 */
using TorveNor.Design.Form;

namespace TorveNor.Design.Flow.Service.Execution
{
	public interface IFormSessionInfoBasedInstruction : IFormInstructionWithData
	{
		string FormID { get; set; }
		string FormSessionId { get; set; }
		EventsReturn StartupEvents { get; set; }
		bool UseCompositeControls { get; set; }
	}
}
