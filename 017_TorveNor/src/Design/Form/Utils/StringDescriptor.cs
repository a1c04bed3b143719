namespace TorveNor.Design.Form.Utils
{
	/// <summary>
	/// Describes component data that is a single string.
	/// </summary>
	public class StringDescriptor
	{
	}
}
