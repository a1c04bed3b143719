/*
 * Chooses whether a new column or row goes before or after the reference one.
 */
namespace TorveNor.Design.Form
{
	public enum InsertColumnRowAt
	{
		Before,
		After
	}
}
