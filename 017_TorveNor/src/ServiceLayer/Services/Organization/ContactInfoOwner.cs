/*
 * Groups one owner's contact items by kind and offers a single action that reorders them. The
 * fetcher builds one instance per requested ID. The action lists the owner's items from
 * ContactInfoService in preference order, keys each one as "ownerID|primaryKey" and labels it with
 * its kind. When the user submits, each matching item's ContactPreferenceOrder is set to its new
 * position and stored.
 */
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ServiceCatalog;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Organization
{
	[Writable]
	[DataContract]
	public class ContactInfoOwner : IPlatformEntity
	{
		/// <summary>
		/// Every array starts empty, so a new owner has no null collections to enumerate.
		/// </summary>
		public ContactInfoOwner()
		{
			Addresses = new Address[0];
			Phones = new Phone[0];
			EmailAddresses = new EmailAddress[0];
			InstantMessengerAddresses = new InstantMessengerAddress[0];
			OtherContacts = new OtherContact[0];
		}

		public ContactInfoOwner(string ownerID) : this()
		{
			OwnerID = ownerID;
		}

		[DataMember]
		[WritableValue]
		public string OwnerID
		{
			get;
			set;
		}

		[WritableValue]
		[DataMember]
		public Address[] Addresses
		{
			get;
			set;
		}

		[WritableValue]
		[DataMember]
		public Phone[] Phones
		{
			get;
			set;
		}

		[WritableValue]
		[DataMember]
		public EmailAddress[] EmailAddresses
		{
			get;
			set;
		}
		[WritableValue]
		[DataMember]
		public InstantMessengerAddress[] InstantMessengerAddresses
		{
			get;
			set;
		}

		[WritableValue]
		[DataMember]
		public OtherContact[] OtherContacts
		{
			get;
			set;
		}

		#region IPlatformEntity Members

		public string GetEntityShortName()
		{
			return StringUtils.SplitCamelCaseString(GetType().Name, false);
		}

		public string GetEntityDescription()
		{
			return null;
		}

		public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			var items = new List<BaseActionType>
			{
				new ReorderItemAction("Set Contact Order", "Sets Contact Order", null, GetContactItems(OwnerID), SetContactItemsOrder ),
			};
			return items.ToArray();
		}

		ReorderItemKeyValuePair[] GetContactItems(string ownerID)
		{
			List<ReorderItemKeyValuePair> pairs = new List<ReorderItemKeyValuePair>();
			var contactItems = ContactInfoService.Instance.GetContactInfoByPreferenceOrder(new SystemUserContext(), ownerID);
			foreach (AbstractContactEntity item in contactItems)
			{
				var type = item.GetType();
				string typeString = string.Empty;
				// Kinds are matched on the exact runtime type, so a subclass is not matched. Any
				// type other than the four checked here is labelled Email.
				if (type == typeof(Address))
					typeString = "Address";
				else if (type == typeof(Phone))
					typeString = "Phone";
				else if (type == typeof(InstantMessengerAddress))
					typeString = "IM";
				else if (type == typeof(OtherContact))
					typeString = "Other";
				else
					typeString = "Email";

				// Putting the owner ID in the key lets SetContactItemsOrder reject pairs from
				// another owner. For example, owner "O1" and phone key "P7" give the key "O1|P7"
				// and the label "Phone - " followed by the item's ToString.
				pairs.Add(new ReorderItemKeyValuePair
				{
					Key = ownerID + "|" + ORMPrimaryKeyFieldAttribute.GetKeyOnObject(item, true),
					Value = string.Format("{0} - {1}", typeString, item.ToString())
				});
			}
			return pairs.ToArray();
		}

		void SetContactItemsOrder(AbstractUserContext usercontext, string entityID, ReorderItemKeyValuePair[] obj)
		{
			// Does nothing for an empty submission or an owner with no ID.
			if (obj == null || obj.Length == 0) return;
			string ownerID = OwnerID;
			if (string.IsNullOrEmpty(ownerID)) return;
			// Items are reloaded so each submitted key is matched against the current records.
			var contactItems = ContactInfoService.Instance.GetContactInfoByPreferenceOrder(new SystemUserContext(), ownerID);
			// A pair's position in the submitted array becomes the stored order: the first pair
			// gets 0 and the third gets 2. Pairs for another owner, or items no longer found, are
			// skipped but still use up their index, which leaves gaps in the numbering.
			for (int i = 0; i < obj.Length; i++)
			{
				var pair = obj[i];
				var keyParts = pair.Key.Split('|');
				if (keyParts[0] != ownerID)
					continue;
				var itemKey = keyParts[1];
				var contactItem = contactItems.FirstOrDefault(ci => ORMPrimaryKeyFieldAttribute.GetKeyOnObject(ci, true) == itemKey);
				if (contactItem != null)
				{
					contactItem.ContactPreferenceOrder = i;
					// Each reordered item is stored on its own as soon as its order is set.
					contactItem.Store();
				}
			}
		}

		#endregion
	}
	/// <summary>
	/// Returns a new owner for any requested ID and ignores the type argument. Contact items are
	/// loaded only when the owner's actions are requested.
	/// </summary>
	public sealed class ContactInfoOwnerFetcher : IPlatformEntityFetcher
	{
		public IPlatformEntity GetPlatformEntity(string id, System.Type type)
		{
			return new ContactInfoOwner(id);
		}
	}
}
