/*
 * A two-way result telling whether something is removed or kept.
 */
namespace TorveNor.Design.Flow
{
	public enum ActionResult
	{
		Remove,
		Keep
	}
}
