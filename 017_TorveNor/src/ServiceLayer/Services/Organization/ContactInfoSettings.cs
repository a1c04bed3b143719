/*
 * Holds the module-wide default city, county, state and country used for contact information. Each
 * default is picked from a dropdown filled with the names of the cached CityInfo, CountyInfo,
 * StateInfo or CountryInfo entities. Code reads the settings through GetSettings, which hands off
 * to the shared module settings accessor. GetActions decides for each user whether an edit action
 * is offered. A separate view class ties the "vwContactInfoSummary" database view to its SQL
 * script and to the seven contact entity types it lists.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract]
    public class ContactInfoSettings : AbstractModuleSettings
    {
        /// <summary>
        /// Holds the chosen city as a plain name string rather than a link to a CityInfo. The three
        /// fields below do the same for county, state and country.
        /// </summary>
        [ORMField]
        private string defaultCity;

        [ORMField]
        private string defaultCounty;

        [ORMField]
        private string defaultState;

        [ORMField]
        private string defaultCountry; 

        [DataMember]
        [PropertyClassification(0, "Default City", new string[] { "Contact Settings" })]
        [SelectStringEditor("AllCities", SelectStringEditorType.DropdownList, true)]
        public string DefaultCity 
        {
            get => this.defaultCity; 
            set => this.defaultCity = value; 
        }
        [DataMember]
        [PropertyClassification(1, "Default County", new string[] { "Contact Settings" })]
        [SelectStringEditor("AllCounties", SelectStringEditorType.DropdownList, true)]
        public string DefaultCounty 
        { 
            get => this.defaultCounty; 
            set => this.defaultCounty = value; 
        }
        [DataMember]
        [PropertyClassification(2, "Default State", new string[] { "Contact Settings" })]
        [SelectStringEditor("AllStates", SelectStringEditorType.DropdownList, true)]
        public string DefaultState 
        { 
            get => this.defaultState; 
            set => this.defaultState = value; 
        }
        [DataMember]
        [PropertyClassification(3, "Default Country", new string[] { "Contact Settings" })]
        [SelectStringEditor("AllCountries", SelectStringEditorType.DropdownList, true)]
        public string DefaultCountry 
        {
            get => this.defaultCountry; 
            set => this.defaultCountry = value; 
        }

        [PropertyHidden(true)]
        [ExcludeInDescription]
        public string[] AllCities
        {
            get
            {
                // Rebuilt on every read from the current CityInfo cache, so the dropdown reflects
                // whatever the cache holds at that moment, in the order of AllEntities.
                return EntityCache<CityInfo>.GetCache().AllEntities.Select(i => i.EntityName).ToArray();
            }
        }

        [PropertyHidden(true)]
        [ExcludeInDescription]
        public string[] AllCounties
        {
            get
            {
                // Same projection as AllCities, over the CountyInfo cache.
                return EntityCache<CountyInfo>.GetCache().AllEntities.Select(i => i.EntityName).ToArray();
            }
        }

        [PropertyHidden(true)]
        [ExcludeInDescription]
        public string[] AllStates
        {
            get
            {
                return EntityCache<StateInfo>.GetCache().AllEntities.Select(i => i.EntityName).ToArray();
            }
        }

        [PropertyHidden(true)]
        [ExcludeInDescription]
        public string[] AllCountries
        {
            get
            {
                return EntityCache<CountryInfo>.GetCache().AllEntities.Select(i => i.EntityName).ToArray();
            }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            //gets the current user account
            Account SessionUser = userContext.GetAccount();
            // The lookup runs under a SystemUserContext, so it is not limited by the caller's own
            // rights. It yields the session account's effective permission on the folder holding
            // these settings.
            FolderPermission perms = FolderService.GetAccountEffectivePermissionInternal(
                   new SystemUserContext(),
                    EntityFolderID,
                    SessionUser.AccountID);
            //this user has permission to edit these settings, OR the user is an administrator in which case they should be able to edit everything
            if ((perms & FolderPermission.CanEdit) == FolderPermission.CanEdit
                || SessionUser.GetUserRights<PortalAdministratorModuleRight>() != null
                || SessionUser.IsAdministrator())
            {
                // Reached when every CanEdit bit is set in the effective permission, or the
                // account has the portal administrator module right, or it is an administrator.
                // The one edit action is marked as the grid's default. Otherwise an empty array,
                // not null, is returned.
                return new BaseActionType[] { new EditEntityAction(typeof(ContactInfoSettings), "Edit", "Edit Contact Info Settings") { IsDefaultGridAction = true } };
            }

            //no permissions: no actions
            return new BaseActionType[0];
        }

        public static ContactInfoSettings GetSettings()
        {
            // Delegates to the generic accessor, so callers never construct or load this class
            // themselves.
            return ModuleSettingsAccessor<ContactInfoSettings>.GetSettings();
        }
    }

    /// <summary>
    /// Internal mapping for the "vwContactInfoSummary" database view. Name gives the view name, and
    /// ORMBacisTypes lists the seven entity types tied to it.
    /// </summary>
    class ContactInfoSummaryView : ORMDatabaseObject
    {
        public static string Name { get { return "vwContactInfoSummary"; } }

        public override System.Type[] ORMBacisTypes
        {
            get
            {
                return new System.Type[]{
                    typeof(Phone), 
                    typeof(Address),
                    typeof(ContactPriority),
                    typeof(InstantMessengerAddress),
                    typeof(EmailAddress),
                    typeof(OtherContact),
                    typeof(OtherContactType)
                };
            }
        }

        /// <summary>
        /// The view's SQL comes from the script file named here.
        /// </summary>
        public override string SqlScriptName { get => "view_ContactInfoSummary.sql"; }
    }
}
