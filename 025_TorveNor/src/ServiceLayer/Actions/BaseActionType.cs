using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.Utilities;
using TorveNor.Design.Properties;
using Newtonsoft.Json;
using TorveNor.Net;

namespace TorveNor.ServiceLayer.Actions
{
    /// <summary>
    /// The Base Type for all Actions. 
    /// Do not use directly with the purpose of extending the class, use the specific action type that fits the criteria.
    /// When using an action on the client side use the extended implementation of the BaseActionType.  
    /// When implementing a new ActionType extend an action type that already fits the criteria and override its methods.
    /// When creating your own only extend BaseActionType directly if you are confident you are doing so to handle new elements that no other action type can handle.
    /// </summary>
    [DataContract]
    [KnownType("GetKnownTypes")]
    public abstract class BaseActionType : ActionHeader
    {
        /// <summary>
        /// This resolves known types registered under BaseActionType's name, separately from
        /// ActionHeader's list.
        /// </summary>
        public static new Type[] GetKnownTypes()
        {
            return DynamicKnownTypes.GetInstance().GetKnownTypes(typeof(BaseActionType).FullName);
        }

        #region Data Members

        /// <summary>
        /// The id of the action once it has been wrapped in an ActionReference.  This id is the same as the actionId in the ActionReference.ActionId property.
        /// </summary>
        [DataMember]
        public string ClientActionId { get; set; }


        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// This reads and writes the same Tr field as ActionHeader.Translate, so the two always
        /// agree.
        /// </summary>
        [DataMember]
        public bool TranslateName
        {
            get
            {
                return Tr;
            }
            set
            {
                // Obsolete - this field is no longer used - translation is governed by a property on the ActionHeader class
                Tr = value;
            }
        }

        private bool _allowGroupActions = true;
        [DataMember]
        public bool AllowGroupActions
        {
            get { return _allowGroupActions; }
            set { _allowGroupActions = value; }
        }

        private bool _allowSingleActions = true;
        /// <summary>
        /// This hides the flag-based ActionHeader.AllowSingleActions with a stored value that
        /// defaults to true. Which one a caller sees depends on the static type it uses.
        /// </summary>
        [DataMember]
        public new bool AllowSingleActions
        {
            get { return _allowSingleActions; }
            set { _allowSingleActions = value; }
        }

        [DataMember]
        public string ActionGroupName { get; set; }


        /// <summary>
        /// The EntityId of the object that is invoking the action (I.E. you are invoking the action from within a 
        /// form elements designers, then that elements record id would be here). 
        /// You must have rights to view the entity in order to get its actions
        /// </summary>
        [DataMember]
        public string InvokeEntityId{get;set;}


        /// <summary>
        /// The entity type of the object that is invoking the action (I.E. you are invoking the action from within a 
        /// form elements designers, the the type of that form element would be here). 
        /// </summary>
        [DataMember]
        public string InvokeEntityType { get; set; }         
        
        #region Handlers for running the actions
        [DataMember]
        public SilverLightActionHandler SilverLightActionHandler { get; set; }

        [DataMember]
        public CLIActionHandler CLIActionHandler { get; set; }

        [DataMember]
        public WebFormActionHandler WebFormActionHandler { get; set; }

        [DataMember]
        public MvcActionHandler MvcActionHandler { get; set; }
        #endregion

        private ActionRefreshScope _refreshScope = ActionRefreshScope.Self;
        /// <summary>
        /// Determines how the action will be refreshed when it completes.
        /// </summary>
        [DataMember]
        public ActionRefreshScope RefreshScope
        {
            get { return _refreshScope; }
            set { _refreshScope = value; }
        }

        /// <summary>
        /// Determines (in the case of a single action) if this action should be displayed as the primary action, or a secondary action.
        /// </summary>
        private ActionDisplayType _displayType = ActionDisplayType.None;
        /// <summary>
        /// This hides the Flg-derived ActionHeader.DisplayType with a stored value that defaults to
        /// None. The header version defaults to Primary.
        /// </summary>
        [DataMember]
        public new ActionDisplayType DisplayType
        {
            get { return _displayType; }
            set { _displayType = value; }
        }

        private bool mobileSupportedAction = true;
        [DataMember]
        public bool MobileSupportedAction
        {
            get { return mobileSupportedAction; }
            set { mobileSupportedAction = value; }
        }

        /// <summary>
        /// This hides the Flg-derived ActionHeader.IsDefaultGridAction with its own stored value.
        /// </summary>
        [DataMember]
        public new bool IsDefaultGridAction { get; set; }

        [DataMember]
        public bool RequiresLeaseCheck { get; set; }


        /// <summary>
        /// Determines the key used to store the data in user preferences, which persists the width and height of the window within user preferences.
        /// </summary>
        [DataMember]
        public string PersistWindowSizeKey { get; set; }

        ///<summary>
        ///Whether to filter the list of actions based on the context
        ///</summary>
        [DataMember]
        public bool Filtered { get; set; }
        #endregion
    }
}
