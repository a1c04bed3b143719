/*
 * Extends ActionHeader with a description, group settings, the invoking entity, per-platform
 * handlers, refresh scope and display options. Three members use new to hide header properties
 * that ActionHeader derives from its Flg string. These store their own values instead, so the
 * result depends on whether the reference is typed as ActionHeader or BaseActionType.
 */
using TorveNor.Design.Properties;

using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using TorveNor.SL;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Actions
{
    /// <summary>
    /// Action are the objects created on the client and sent to the server for execution.
    /// </summary>
    [KnownType("GetKnownTypes")]
    [DataContract]
	public abstract class BaseActionType:ActionHeader

	{
		
		/// <summary>
		/// These defaults apply only when an instance is constructed in code;
		/// DataContractSerializer creates instances without running field initializers, so members
		/// missing from a payload keep their type defaults.
		/// </summary>
		private bool _allowGroupActions = true;
		private bool _allowSingleActions = true;
		private ActionRefreshScope _refreshScope = ActionRefreshScope.Self;
		private ActionDisplayType _displayType = ActionDisplayType.None;
		private bool mobileSupportedAction = true;


        /// <summary>
        /// KnownType points the serializer here for the extra types it may meet in place of this
        /// class, looked up by this class's full name.
        /// </summary>
        public static Type[] GetKnownTypes()
		{
			return DynamicKnownTypes.GetInstance().GetKnownTypes(typeof(BaseActionType).FullName);
		}

		[DataMember]
		public string Description { get; set; }
		[DataMember]
		public bool TranslateName
		{
			// Shares the inherited Tr field, so TranslateName and Translate always agree.
			get { return Tr; }
			set { Tr = value; }
		}

		/// <summary>
		/// Setting to allow the action to run against an action group (multiple objects)
		/// </summary>
		[DataMember]
		public bool AllowGroupActions
		{
			get { return _allowGroupActions; }
			set { _allowGroupActions = value; }
		}
		/// <summary>
		/// Hides the flag-based header property; setting it leaves Flg unchanged, so
		/// ActionHeader.AllowSingleActions can disagree.
		/// </summary>
		[DataMember]
		public new bool AllowSingleActions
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
		public ActionRefreshScope RefreshScope
		{
			get { return _refreshScope; }
			set { _refreshScope = value; }
		}

		/// <summary>
		/// ActionHeader.DisplayType still reads Flg position 2 and returns Primary when Flg is too
		/// short, while this value defaults to None.
		/// </summary>
		[DataMember]
		public new ActionDisplayType DisplayType
		{
			get { return _displayType; }
			set { _displayType = value; }
		}

		[DataMember]
		public bool MobileSupportedAction
		{
			get { return mobileSupportedAction; }
			set { mobileSupportedAction = value; }
		}

		[DataMember]
		public new bool IsDefaultGridAction { get;set;}

		[DataMember]
		public bool RequiresLeaseCheck{ get;set;}

		[DataMember]
		public string PersistWindowSizeKey { get; set; }
    }
}
