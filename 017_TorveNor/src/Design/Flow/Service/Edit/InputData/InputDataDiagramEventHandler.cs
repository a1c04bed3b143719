/*
 * Event handler signature receiving DataDiagramEventArgs from the sender.
 */
namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	public delegate void InputDataDiagramEventHandler(object sender, DataDiagramEventArgs args);
}
