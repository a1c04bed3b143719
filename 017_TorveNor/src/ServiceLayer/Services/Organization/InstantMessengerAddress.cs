using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;

namespace TorveNor.ServiceLayer.Services.Organization
{
	/// <summary>
	/// This class represents a way to store an IM address.
	/// </summary>

	[DataContract()]
	[ORMEntity("instant_messenger_address", OldName="entity_instant_messenger_address")]
	[Writable()]
	[CategoryClassification(0, "Instant Messenger Information")]
	[CategoryClassification(1, "Contact Information")]
    [Exportable]
    public class InstantMessengerAddress : AbstractContactEntity, IPlatformEntity
	{
		/// <summary>
		/// The InstantMessenger Address ID allows you to find an InstantMessenger Address that has been stored in the database.
		/// </summary>
		[ORMPrimaryKeyField]
		[WritableValue]
		private string instantMessengerID;

		/// <summary>
		/// The InstantMessenger Network tells you the Network this InstantMessenger Address is on.  For example: AOL.  This is an enumerated field that is stored as a string.
		/// </summary>
		[ORMField(typeof(EnumFieldConverter))]
		[WritableValue]
		private InstantMessengerNetwork network;

		/// <summary>
		/// This gives the instant messenger address for the user.
		/// </summary>
		[ORMField()]
		[WritableValue]
		private string imAddress;


		/// <summary>
		/// The InstantMessenger Address ID allows you to find an InstantMessenger Address that has been stored in the database.
		/// </summary>
		[DataMember()]
		[PropertyHidden]
		public string InstantMessengerId
		{
			get { return this.instantMessengerID; }
			set { this.instantMessengerID = value; }
		}


		/// <summary>
		/// This gives the instant messenger address for the user.
		/// </summary>
		[DataMember()]
		[PropertyClassification(new string[] { "Instant Messenger Information" }, "Instant Messenger UserName", 0)]
		[RequiredProperty("Username is required")]
		public string InstantMessengerUserName
		{
			get { return this.imAddress; }
			set { this.imAddress = value; }
		}

		/// <summary>
		/// The InstantMessenger Network tells you the Network this InstantMessenger Address is on.  For example: AOL.  This is an enumerated field that is stored as a string.
		/// </summary>
		[DataMember()]
		[PropertyClassification(new string[] { "Instant Messenger Information" }, "Instant Messenger Network", 1)]
		public InstantMessengerNetwork Network
		{
			get { return this.network; }
			set { this.network = value; }
		}


		/// <summary>
		/// To String method that overrides the parent, and returns the InstantMessenger Address.
		/// </summary>
		/// <returns>InstantMessenger Address</returns>
		public override string ToString()
		{
			// This returns the username, which is null until one is set.
			return InstantMessengerUserName;
		}

		/// <summary>
		/// Gets Instant Messenger Address short name.
		/// </summary>
		/// <returns>The IM address short name.</returns>
		public string GetEntityShortName()
		{
			// The name comes from the runtime type, so a subclass reports its own type name.
			return StringUtils.SplitCamelCaseString(this.GetType().Name, false);
		}

		/// <summary>
		/// Gets Instant Messenger Address description.
		/// </summary>
		/// <returns>null.</returns>
		public string GetEntityDescription()
		{
			return null;
		}

		/// <summary>
		/// Gets the entity actions.
		/// </summary>
		/// <param name="userContext">The user context.</param>
		/// <param name="types">The types.</param>
		/// <returns>The IM address entity actions.</returns>
		public BaseActionType[] GetEntityActions( AbstractUserContext userContext, EntityActionType[] types )
		{
			List<BaseActionType> actions = new List<BaseActionType>();

			// The types argument is never read, so Edit and Delete are always both returned
			// whatever action types the caller asks for. Cancel is left without a name and OK is
			// labelled SAVE.
			actions.Add( new EditObjectAction( typeof( InstantMessengerAddress ), "Edit", "Edits an Instant Messenger address", null, "Edit Instant Messenger", FetchIMAddress, UpdateIMAddress ) { OkActionName = "SAVE", CancelActionName = null } );
			actions.Add( new YesNoAction( "Delete", "Deletes an Instant Messenger address", DeleteIMAddress, "Delete Instant Messenger", "Are you sure you want to delete this?" ) );

			return actions.ToArray();
		}

		/// <summary>
		/// Fetchs the IM address.
		/// </summary>
		/// <returns>The IM address.</returns>
		private InstantMessengerAddress FetchIMAddress()
		{
			// The fetch delegate is given no user context, so the record is reloaded by its stored
			// ID under a system context.
			return InstantMessengerService.Instance.GetByID( new SystemUserContext(), this.InstantMessengerId );
		}

		/// <summary>
		/// Updates the IM address.
		/// </summary>
		/// <param name="userContext">The user context.</param>
		/// <param name="imAddressData">The IM address data.</param>
		private void UpdateIMAddress(AbstractUserContext userContext, object imAddressData)
		{
			// The edit action was built for typeof(InstantMessengerAddress), so the submitted data
			// is cast to that type. Any other type throws here before anything is saved.
			InstantMessengerAddress imAddress = (InstantMessengerAddress)imAddressData;
			InstantMessengerService.Instance.UpdateInstantMessengerAddress(userContext, imAddress, null);

			// The event carries the ID of the submitted object, not this instance. It is sent only
			// after the update call returns, so an update that throws sends no event.
			ClientEventsService.SendEvent( "ContactInfoChangedEventID", new InstantMessengerChangedEvent() { InstantMessengerID = imAddress.InstantMessengerId } ); // tells client event that the address was updated
		}

		/// <summary>
		/// Deletes the IM address.
		/// </summary>
		/// <param name="userContext">The user context.</param>
		/// <param name="id">The id.</param>
		private void DeleteIMAddress(AbstractUserContext userContext, string id)
		{
			// The record is loaded first because the delete call takes the object and the event
			// needs its ID.
			InstantMessengerAddress addr = InstantMessengerService.Instance.GetByID( userContext, id );
			InstantMessengerService.Instance.DeleteInstantMessengerAddress( userContext, addr );
			// The ID is read from the object loaded before the delete, so it stays available after
			// the record is removed.
			ClientEventsService.SendEvent( "ContactInfoChangedEventID", new InstantMessengerChangedEvent() { InstantMessengerID = addr.InstantMessengerId } ); // tells client event that the address was deleted
		}

		///<inherited/>
		[DataMember()]
		[PropertyHidden()]
		public override ContactInfoType ContactInfoType
		{
			get
			{
				return ContactInfoType.InstantMessengerAddress;
			}

			// Any value assigned here is dropped, so deserializing or writing this member cannot
			// change the type. The getter always reports InstantMessengerAddress.
			set
			{
				// do nothing
			}
		}
	}
}
