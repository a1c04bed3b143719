namespace TorveNor.Design.Form.Utils
{
	/// <summary>
	/// Action a control offers when the focus leaves it.
	/// </summary>
	public class FocusFormAction
	{
	}
}
