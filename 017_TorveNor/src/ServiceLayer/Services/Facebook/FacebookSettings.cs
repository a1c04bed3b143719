/*
 * Persisted settings entity that holds the Facebook application id and secret, plus fixed
 * authorization and token endpoint addresses that FacebookService combines with them. It offers
 * the edit action to accounts that have administrate permission on the entity's folder, hold
 * portal administrator rights or are administrators. It exposes its properties through
 * name-switched fast accessors, which fall back to the base class for any other name.
 */
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Facebook
{
	[DataContract]
	[ORMEntity("facebook_settings", OldName = "module_settings_facebook_settings")]
	public class FacebookSettings : AbstractModuleSettings, IDataAccessorSetFast, IInitializable
	{
		#region constructor

		public FacebookSettings() 
		{
			EntityName = "Facebook Settings";
		}

		#endregion

		#region properties

		/// <summary>
		/// This is a fixed value, not stored: it has no DataMember or ORMField attribute, so it is
		/// neither serialized nor persisted.
		/// </summary>
		public string AuthorizationEndPoint
		{
			get
			{
				return "https://www.facebook.com/dialog/oauth";
			}
		}

		public string TokenEndPoint
		{
			get
			{
				return "https://graph.facebook.com/oauth/access_token";
			}
		}

		/// <summary>
		/// Stored and serialized. FacebookService URL-encodes it into both the authorization URI
		/// and the token URI.
		/// </summary>
		[DataMember]
		[ORMField]
		[PropertyClassification(0, "AppID", new string[] { "Facebook Application" })]
		public string ClientId { get; set; }

		/// <summary>
		/// Unlike ClientId, this is used only in the token URI.
		/// </summary>
		[DataMember]
		[ORMField]
		[PropertyClassification(1, "AppSecret", new string[] { "Facebook Application" })]
		public string ClientSecret { get; set; }

		#endregion

		/// <summary>
		/// Called by the platform when needing to get the actions for this module settings and a user.
		/// </summary>
		/// <param name="userContext"> The user context requesting the actions</param>
		/// <param name="types">The current list of actions this module setting has (normally should call the base)</param>
		/// <returns>BaseActionType list</returns>
		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			List<BaseActionType> actionList = new List<BaseActionType>();
			Account currentAccount = userContext.GetAccount();

			// Effective permission is looked up on this entity's folder for the caller's account
			// id, with the lookup made under a SystemUserContext.
			FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, currentAccount.AccountID);

			// CanAdministrate is a flag: masking permission with it and comparing the result to
			// the flag tests that bit alone, whatever other bits are set. Any one of the three
			// conditions adds the edit action; if none holds, the returned array is empty.
			if ((FolderPermission.CanAdministrate == (FolderPermission.CanAdministrate & permission)) || currentAccount.GetUserRights<PortalAdministratorModuleRight>() != null || currentAccount.IsAdministrator())
			{
				actionList.AddRange(new BaseActionType[]{
								new EditEntityAction(typeof(FacebookSettings), "Edit", "Edits the Facebook settings object"){ IsDefaultGridAction = true}
							});
			}
			return actionList.ToArray();
		}

		/// <summary>
		/// Requests the settings once when initialized and discards the result.
		/// </summary>
		public void Initialize()
		{
			ModuleSettingsAccessor<FacebookSettings>.GetSettings();
		}

		#region IDataAccessorSetFast Members

		/// <summary>
		/// Returns true when this class handles the name. "value as string" yields null for a
		/// non-string value instead of throwing.
		/// </summary>
		public override bool SetValueFast(string name, object value)
		{
			switch(name)
			{
				case "ClientId":
					ClientId = value as string;
					return true;
				case "ClientSecret":
					ClientSecret = value as string;
					return true;
			}
			return base.SetValueFast(name, value);
		}

		/// <summary>
		/// Also handles the two endpoint names, which SetValueFast has no case for, so those can be
		/// read by name but not written.
		/// </summary>
		public override bool GetValueFast(string name, out object accessResultValue)
		{
			accessResultValue = null;
			switch(name)
			{
				case "AuthorizationEndPoint":
					accessResultValue = AuthorizationEndPoint;
					return true;
				case "ClientId":
					accessResultValue = ClientId;
					return true;
				case "ClientSecret":
					accessResultValue = ClientSecret;
					return true;
				case "TokenEndPoint":
					accessResultValue = TokenEndPoint;
					return true;
			}
			return base.GetValueFast(name, out accessResultValue);
		}

		#endregion
	}
}
