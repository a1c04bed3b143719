/*
 * Internal interface giving an entity a settable owner email.
 */
namespace TorveNor.ServiceLayer
{
	internal interface IOwnedEntity
	{
		string OwnerEmail { get; set; }
	}
}
