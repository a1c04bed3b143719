namespace TorveNor.Design.Form.Utils
{
	/// <summary>
	/// Action a control offers when it is cleared.
	/// </summary>
	public class ClearControlAction
	{
	}
}
