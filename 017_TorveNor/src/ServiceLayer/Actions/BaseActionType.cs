using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.SL;

namespace TorveNor.ServiceLayer.Actions
{
	/// <summary>
	/// Known types are discovered at runtime through GetKnownTypesBAT, so subclasses serialize
	/// polymorphically without being listed here.
	/// </summary>
	[DataContract]
	[KnownType("GetKnownTypesBAT")]
	public abstract class BaseActionType : ActionHeader
	{
		/// <summary>
		/// The menu category of actions that manage the entity (same as Categories.Manage).
		/// </summary>
		public const string ACTION_CATEGORY_MANAGE = Categories.Manage;

		protected BaseActionType(string name, string description)
			: this(name, description, null)
		{
		}

		protected BaseActionType(string name, string description, string category)
			: this(name, description, category, ActionRefreshScope.Self)
		{
		}

		private bool _allowGroupActions = true;
		private bool _allowSingleActions = true;
		private ActionRefreshScope _refreshScope = ActionRefreshScope.Self;
		private ActionDisplayType _displayType = ActionDisplayType.None;

		private bool mobileSupportedAction = true;
		/// <summary>
		/// All shorter constructors funnel here; refresh scope defaults to Self and the display
		/// type to None.
		/// </summary>
		protected BaseActionType(string name, string description, string category, ActionRefreshScope refreshScope)
		{
			Name = name;
			Description = description;
			Category = category;
			RefreshScope = refreshScope;
		}

		// Defines what type of entity is being added to the entity that gets the action
		// This is what the "Create" and the "folder->add" actions use in order to populate 
		// the correct drop down lists.
		public Type ActionAddsType { get; set; }
		// Defines the type of entity that is adding the above type as a sub entity 
		// By default this is null, which will default to a ConfigurationStorage type.
		public object AddedBy { get; set; }

		public virtual bool HideInUserPortal
		{
			get { return false; }
		}

		[DataMember]
		public string ClientActionId { get; set; }

		[DataMember]
		public string Description { get; set; }

		// Whether the translation service should attempt
		// to use the Title of the attribute as a translation value
		[DataMember]
		public bool TranslateName {
			get
			{
				return Tr;
			}
			set
			{
				Tr = value;
			}
		}

		[DataMember]
		public bool AllowGroupActions
		{
			get { return _allowGroupActions; }
			set { _allowGroupActions = value; }
		}
		[DataMember]
		public bool AllowSingleActions
		{
			get { return _allowSingleActions; }
			set { _allowSingleActions = value; }
		}

		[DataMember]
		public string ActionGroupName { get; set; }
		[DataMember]
		public string InvokeEntityId { get; set; }
		[DataMember]
		public string InvokeEntityType { get; set; }


		[DataMember]
		public SilverLightActionHandler SilverLightActionHandler { get; set; }

		[DataMember]
		public CLIActionHandler CLIActionHandler { get; set; }

		[DataMember]
		public WebFormActionHandler WebFormActionHandler { get; set; }
		[DataMember]
		public MvcActionHandler MvcActionHandler { get; set; }

		[DataMember]
		public ActionRefreshScope RefreshScope {
			get { return _refreshScope; }
			set { _refreshScope = value; }
		}

		[DataMember]
		public ActionDisplayType DisplayType
		{
			get { return _displayType; }
			set { _displayType = value; }
		}

		// Whether this is a "mobile supported" action - i.e. does it support the mobile user portal
		[DataMember]
		public bool MobileSupportedAction { get { return mobileSupportedAction; } set { mobileSupportedAction = value; } }
		
		// Will this action render as the 'default view action' - i.e. if this wasn't custom, which action
		// would the system default to for this kind of action
		[DataMember]
		public bool IsDefaultGridAction { get; set; }


		[DataMember]
		public bool RequiresLeaseCheck { get; set; }
		// If this action persists its window size 
		[DataMember]
		public string PersistWindowSizeKey { get; set; }

		[DataMember]
		public bool Filtered { get; set; }

		// Whether the action is one of the user's favorites: its header then carries a favorite
		// name (the action's own name until an override name is given).
		public bool Favorite
		{
			get { return FavoriteName != null; }
			set { FavoriteName = value ? (FavoriteName ?? Name) : null; }
		}

		/// <summary>
		/// Builds a fresh header and copies this action's identity onto it, so subclasses override
		/// BuildActionHeader to return a richer header type.
		/// </summary>
		public ActionHeader GetHeaderData()
		{
			return FillActionHeader(BuildActionHeader());
		}

		protected virtual ActionHeader BuildActionHeader()
		{
			return new ActionHeader();
		}

		protected virtual ActionHeader FillActionHeader(ActionHeader actionHeader)
		{
			actionHeader.Tp = this.GetType().FullName;//This is how we'll identify which action it is, make sure we're not giving away 
														// information on any kind of handlers for the actions. We should be able to load an action if the following item exists 
														// in the assembly list 
			actionHeader.Id = this.ActionUniqueName;
			// Category and name are translated for the client, while NTNM below keeps the
			// untranslated name.
			actionHeader.Ca = TranslationServiceHelper.GetMyTranslatedText(this.Category, false);
			actionHeader.SCa = this.SubCategory;
			actionHeader.Nm = TranslationServiceHelper.GetMyTranslatedText(this.Name, false);
			actionHeader.Fv = this.FavoriteName;
			actionHeader.Or = this.Order;
			actionHeader.Tr = this.TranslateName;
			actionHeader.Flg = this.FillFlags();
			// This overwrites the SubCategory value assigned a few lines above with the
			// translation of SCa.
			actionHeader.SCa = TranslationServiceHelper.GetMyTranslatedText(this.SCa, false);
			actionHeader.Pa = this.Pa;
			actionHeader.HT = this.GetSupportedHandlerTypes();
			actionHeader.NTNM = this.Name; //Always has to be the actual name, used by actions such as the AddEntityAction

			return actionHeader;
		}

		/// <summary>
		/// Produces a fixed ten-character string of '0' and '1' positions; clients read flags by
		/// index, so entries must never be reordered or removed, only appended.
		/// </summary>
		private string FillFlags()
		{
			char[] flags = new char[]{
				this.IsDefaultGridAction ? '1' : '0', //0 - DefaultGridAction
				this.AllowSingleActions ? '1' : '0',  //1 - AllowSingleAction
				this.GetDisplayTypeFlag(this.DisplayType), //2 - DisplayType (null, icon, title) are they are, 
				(this is ViewElementPreviewAction) ? '1' : '0', //3 - IsPreview
				(this is TorveNor.ServiceLayer.Actions.Common.GetTitleDescriptionAndFileAction) ? '1' : '0', //4 - IsSaveBlob
				(this is TorveNor.ServiceLayer.Actions.Common.GetFileAction) ? '1' : '0', //5 - IsGetBlob
				(this is TorveNor.ServiceLayer.Actions.Common.CreateRootFolderAction) ? '1' : '0', // 6 - IsCreateRootFolder
				(this is TorveNor.ServiceLayer.Services.Folder.AddSubFolderWithBehavior) ? '1' : '0', // 7 - IsAddFolder
				(this is TorveNor.ServiceLayer.Services.ConfigurationStorage.CreateElementAction) ? '1' : '0', // 8 - IsCreateElement
				this.AllowGroupActions ? '1' : '0', // 9 - AllowGroupActions
			};
			return new string(flags);
		}

		/// <summary>
		/// The display type as its enum value in one digit: '0' Primary, '1' Secondary, '2' None.
		/// </summary>
		private char GetDisplayTypeFlag(ActionDisplayType displayType)
		{
			return (char)('0' + (int)displayType);
		}

		/// <summary>
		/// Result is "S", "SHT" or "SHTM"; M is only added when an Mvc handler exists and the
		/// action supports mobile.
		/// </summary>
		private string GetSupportedHandlerTypes()
		{
			StringBuilder sb = new StringBuilder("S"); //All actions are expected to support server side handling
			if (this.MvcActionHandler != null)
			{
				sb.Append("HT"); //We want to make sure we never give more information than needed - hence only adding HT tag is action is not silverlight based
				if (this.MobileSupportedAction)
				{
					sb.Append("M");
				}
			}
			return sb.ToString();
		}

		private static IEnumerable<Type> knownTypes;

		/// <summary>
		/// The list is computed once and cached in a static field; call
		/// InvalidateKnownTypesCacheBAT after loading new action types so they are rediscovered.
		/// </summary>
		public static IEnumerable<Type> GetKnownTypesBAT()
		{
			// When dynamic discovery is disabled an empty list is returned and the cache is left
			// untouched.
			if (BaseActionTypeKnownTypes.DisableDynamicKnownTypes)
				return new Type[0];

			if (knownTypes == null)
			{
				knownTypes = BaseActionTypeKnownTypes.FindKnownTypes<BaseActionType>();
			}
			return knownTypes;
		}

		public static void InvalidateKnownTypesCacheBAT()
		{
			knownTypes = null;
		}

		/// <summary>
		/// Known types are looked up under this type's own full name, separately from
		/// ActionHeader's.
		/// </summary>
		public static Type[] GetKnownTypes()
		{
			return DynamicKnownTypes.GetInstance().GetKnownTypes(typeof(BaseActionType).FullName);
		}
	}
}
