using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Execution
{
	// implement this interface when you know enough about how the form is going to be started to pre-store session info,
	// Generally this means you know the FormID and session ID that are going to be used to start the form.
	public interface IFormSessionInfoBasedInstruction : IFormInstructionWithData
	{
		/// <summary>
		/// Form and session ids are set before the form starts, together with its StartupEvents.
		/// </summary>
		string FormID { get; set; }
		string FormSessionId { get; set; }
		EventsReturn StartupEvents { get; set; }
	}
}
