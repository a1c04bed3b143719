/*
 * Provides a three-way rollback setting. UseDefault is zero, so it is the default.
 */
namespace TorveNor.Design.Flow
{
	public enum RollbackEnabled
	{
		UseDefault,
		Yes,
		No
	}
}
