namespace TorveNor.Design.Form.Utils
{
	/// <summary>
	/// Action a control offers when its value changes or the user stops typing.
	/// </summary>
	public class ValueChangedAction
	{
	}
}
