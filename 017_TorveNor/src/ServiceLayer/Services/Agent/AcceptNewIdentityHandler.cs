/*
 * Handles an assignment raised when a client identity conflicts with a stored one, offering an
 * accept and a reject action. Each action fetches the stored identity by existingIdentityId,
 * changes it, stores it and completes the assignment for the given entity id. Both fields are
 * marked writable, so their values are kept with the handler between its creation and the user's
 * choice.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Agent;

namespace TorveNor.ServiceLayer.Services.Agent
{
	[Writable]
	public class AcceptNewIdentityHandler : IAssignmentHandler
	{
		[WritableValue]
		private string existingIdentityId;
		[WritableValue]
		private ClientIdentity newId;
		

		/// <summary>
		/// Leaves both fields unset; they must be filled from stored values before either action
		/// runs, because both actions read existingIdentityId.
		/// </summary>
		public AcceptNewIdentityHandler ()
		{
		
		}

		public AcceptNewIdentityHandler(string existingId, ClientIdentity newIdentity)
		{
			existingIdentityId = existingId;
			newId = newIdentity;
		}


		#region IAssignmentHandler implementation
		/// <summary>
		/// Each action's delegate calls back into a private method of this handler with the user
		/// context and entity id.
		/// </summary>
		public BaseActionType[] GetAssignmentActions (AbstractUserContext userContext, Assignment assignment)
		{
			return new BaseActionType[]
			{
				new SimpleAction("Accept New Identity", "Accepts the new identity and overwrites the old", new InvokeServiceMethod(AcceptIdentity)),
				new SimpleAction("Reject New Identity", "Rejects the new identity", new InvokeServiceMethod(RejectIdentity))
			};
				
		}

		/// <summary>
		/// Only the State of the stored identity changes; none of newId's values are copied.
		/// </summary>
		private void RejectIdentity(AbstractUserContext usercontext, string entityid)
		{
			ORM<ClientIdentity> orm = new ORM<ClientIdentity>();
			ClientIdentity existingIdentity = orm.Fetch(existingIdentityId, false, false);
			existingIdentity.State = "Conflict Rejected";
			orm.Store(existingIdentity);
			AssignmentService.Instance.CompleteAssignment(usercontext, entityid);
		}

		/// <summary>
		/// Overwrites address, name, MAC, UUID and public key on the stored record, so it keeps its
		/// own id while taking the new identity's values.
		/// </summary>
		private void AcceptIdentity(AbstractUserContext usercontext, string entityid)
		{
			ORM<ClientIdentity> orm = new ORM<ClientIdentity>();
			ClientIdentity existingIdentity = orm.Fetch(existingIdentityId, false, false);
			existingIdentity.IPAddress = newId.IPAddress;
			existingIdentity.EntityName = newId.EntityName;
			existingIdentity.MACAddress = newId.MACAddress;
			existingIdentity.UUID = newId.UUID;
			existingIdentity.State = "Updated";
			existingIdentity.PublicKeyString = newId.PublicKeyString;
			orm.Store(existingIdentity);
			AssignmentService.Instance.CompleteAssignment(usercontext, entityid);
		}

		public string GetEntityShortName (Assignment assignment)
		{
			return "Computer Identity Conflict";
		}
		#endregion
	}
}
