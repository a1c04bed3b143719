/*
 * Lets an entity report its id as a string.
 */
namespace TorveNor.ServiceLayer
{
	public interface IIdentifiedEntity
	{
		string GetEntityId();
	}
}
