/*
 * Event handler signature receiving IgnoreValidationEventArgs from the sender.
 */
namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	public delegate void IgnoreValidationEventHandler(object sender, IgnoreValidationEventArgs args);
}
