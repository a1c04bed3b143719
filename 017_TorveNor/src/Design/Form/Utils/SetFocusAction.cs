namespace TorveNor.Design.Form.Utils
{
	/// <summary>
	/// Action a control offers when the focus enters it.
	/// </summary>
	public class SetFocusAction
	{
	}
}
