// Stand-in for Microsoft.Exchange.WebServices (not served): the enumerations the Exchange module passes,
// named as in the EWS Managed API; the names are also the EWS schema's values unless noted.
namespace Microsoft.Exchange.WebServices.Data
{
	public enum ExchangeVersion
	{
		Exchange2007_SP1,
		Exchange2010,
		Exchange2010_SP1,
		Exchange2010_SP2,
		Exchange2013,
		Exchange2013_SP1
	}

	public enum WellKnownFolderName
	{
		Calendar,
		Contacts,
		DeletedItems,
		Drafts,
		Inbox,
		Journal,
		Notes,
		Outbox,
		SentItems,
		Tasks,
		MsgFolderRoot,
		Root,
		JunkEmail,
		SearchFolders,
		VoiceMail
	}

	/// <summary>
	/// The EWS names of the events add "Event" (NewMail is NewMailEvent).
	/// </summary>
	public enum EventType
	{
		Status,
		NewMail,
		Deleted,
		Modified,
		Moved,
		Copied,
		Created,
		FreeBusyChanged
	}

	public enum SendInvitationsMode
	{
		SendToNone,
		SendOnlyToAll,
		SendToAllAndSaveCopy
	}

	public enum ConflictResolutionMode
	{
		NeverOverwrite,
		AutoResolve,
		AlwaysOverwrite
	}

	public enum DeleteMode
	{
		HardDelete,
		SoftDelete,
		MoveToDeletedItems
	}

	public enum EmailAddressKey
	{
		EmailAddress1,
		EmailAddress2,
		EmailAddress3
	}

	/// <summary>
	/// EWS names: ActiveDirectory, ActiveDirectoryContacts, Contacts, ContactsActiveDirectory.
	/// </summary>
	public enum ResolveNameSearchLocation
	{
		DirectoryOnly,
		DirectoryThenContacts,
		ContactsOnly,
		ContactsThenDirectory
	}

	public enum OofState
	{
		Disabled,
		Enabled,
		Scheduled
	}

	public enum OofExternalAudience
	{
		None,
		Known,
		All
	}

	public enum AvailabilityData
	{
		FreeBusy,
		Suggestions,
		FreeBusyAndSuggestions
	}
}
