/*
 * Defines page entities that live in folders: an abstract base holding the settings every page
 * shares, and a concrete web page that points at a URL. The base keeps the page's order, its
 * allowed display platforms (persisted as one comma-separated string) and a screen-resolution
 * window, and it raises PropertyChanged from most setters so bound editors refresh. Saving a page
 * hides it unless its folder has DesignerProjectFolder behavior, and it marks the folder as having
 * a specified view. Both save and delete then clear folder view caches. Validation rejects a page
 * whose name repeats another page in the same folder. The web page subclass adds a URL, a set of
 * parameter flags with their names, and an edit action that depends on folder permission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.EntityActions;
using TorveNor.Design.ConfigurationStorage;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Shared base for folder pages. Every persisted setting is a private field marked ORMField and
    /// WritableValue, and a public property exposes it to the property dialog and to serialization.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    public abstract class AbstractPageData : AbstractFolderEntity, IManualArchiveEntity, ILogicalDeleteEntity, IValidationSource, INotifyPropertyChanged
    {
        /// <summary>
        /// Stored under the explicit column name "page_data_order" rather than a name taken from
        /// the field.
        /// </summary>
        [ORMField("page_data_order", OldNameWasDefault = true)]
        [WritableValue]
        private int order;

        [ORMField]
        [WritableValue]
        private String displayType;

        /// <summary>
        /// Platform names are kept as one comma-separated string, so a new page starts as
        /// "Computer,Tablet". The DisplayPlatforms getter writes this same default back whenever
        /// the field is null or empty.
        /// </summary>
        [ORMField]
        [WritableValue]
        string displayPlatforms = PageDisplayPlatform.Computer.ToString() + "," + PageDisplayPlatform.Tablet.ToString();

        [ORMField]
        [WritableValue]
        private bool noMenu;

        [PropertyClassification(1, "Order", "Page Data")]
        [DataMember]
        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        [ORMField]
        [WritableValue]
        private int minimumResolution;
        [PropertyClassification(0, "Display If Resolution Greater Than", "Advanced")]
        [DataMember]
        public int DisplayIfResolutionGreaterThan
        {
            get { return minimumResolution; }
            set
            {
                minimumResolution = value;
                OnPropertyChanged(nameof(DisplayIfResolutionGreaterThan));
            }
        }

        /// <summary>
        /// Together with minimumResolution, which starts at 0, this gives a new page the window 0
        /// to 10000.
        /// </summary>
        [ORMField]
        [WritableValue]
        private int maximumResolution = 10000;

        [PropertyClassification(1, "Display If Resolution Less Than", "Advanced")]
        [DataMember]
        public int DisplayIfResolutionLessThan
        {
            get { return maximumResolution; }
            set
            {
                maximumResolution = value;
                OnPropertyChanged(nameof(DisplayIfResolutionLessThan));
            }
        }

        [DataMember]
        [EmptyStringRule]
        [PropertyClassification(-1, "Page Name", "Page Data")]
        public override String EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
                OnPropertyChanged(nameof(EntityName));
            }
        }

        [DataMember]
        [PropertyHidden]
        public override String EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }
            set
            {
                base.EntityDescription = value;
            }
        }

        /// <summary>
        /// Supplies every PageDisplayPlatform name as the choices for the checkbox editor on
        /// DisplayPlatforms, which refers to it by name.
        /// </summary>
        [PropertyHidden]
        public String[] AllDisplayPlatforms => Enum.GetNames(typeof(PageDisplayPlatform));

        [PropertyClassification(2, "Display Platforms", "Advanced")]
        [DataMember]
        [CheckboxListEditor(nameof(AllDisplayPlatforms))]
        public String[] DisplayPlatforms
        {
            get
            {
                // Restoring the default here keeps Split from ever running on null. An empty value
                // becomes "Computer,Tablet" and returns ["Computer", "Tablet"], and the field
                // keeps that default afterwards.
                if (String.IsNullOrEmpty(displayPlatforms)) displayPlatforms = PageDisplayPlatform.Computer.ToString() + "," + PageDisplayPlatform.Tablet.ToString();
                return displayPlatforms.Split(',');
            }
            set
            {
                String[] platforms = value;
                // The array is joined back into the stored string. Because the getter splits on
                // commas, ["Mobile"] round-trips as "Mobile".
                displayPlatforms = String.Join(",", platforms);
                OnPropertyChanged(nameof(DisplayPlatforms));
            }
        }

        /// <summary>
        /// Expands each chosen platform into the display types it allows. Computer gives three
        /// types, Mobile gives HtmlMobile and Tablet gives HtmlTablet. Names that match none of
        /// these add nothing, and a repeated name adds its types twice. The default
        /// "Computer,Tablet" yields four types.
        /// </summary>
        public DisplayType[] GetDisplayTypes()
        {
            List<DisplayType> types = new List<DisplayType>();
            foreach(string displayPlatform in DisplayPlatforms)
            {
                if(displayPlatform == PageDisplayPlatform.Computer.ToString())
                {
                    types.Add(DisplayType.Silverlight);
                    types.Add(DisplayType.Html);
                    types.Add(DisplayType.HtmlWithSilverlight);
                }
                else if(displayPlatform == PageDisplayPlatform.Mobile.ToString())
                {
                    types.Add(DisplayType.HtmlMobile);
                }
                else if(displayPlatform == PageDisplayPlatform.Tablet.ToString())
                {
                    types.Add(DisplayType.HtmlTablet);
                }
            }
            return types.ToArray();
        }

        public override void BeforeSave()
        {
            base.BeforeSave();

            Folder folder = GetFolder();
            // When there is no folder, folder?. yields null and the is test fails, so a page
            // without a folder is hidden as well.
            if(!(folder?.GetFolderBehavior() is DesignerProjectFolder))
            {
                this.Hidden = true;
            }

            // we want to save that this folder has a specified view
            if (folder != null && folder.HasSpecifiedView != true)
            {
                // The folder is stored only when the flag is not already true, and only the
                // has_specified_view column is written. Later saves of pages in the same folder
                // therefore do no folder write.
                folder.HasSpecifiedView = true;
                folderOrm.Store(folder, false, false, "has_specified_view");
            }
        }

        public override void AfterSave()
        {
            base.AfterSave();
            // Runs after the base save so the caches are cleared only once the page has been
            // persisted.
            ClearCaches();
        }

        /// <summary>
        /// Shared by AfterSave and AfterDelete. It first tells a listening folder behavior about
        /// the change, then empties the dynamic view page store, then broadcasts a client event so
        /// clients drop their own folder view caches.
        /// </summary>
        void ClearCaches()
        {
            if (GetFolder()?.GetFolderBehavior() is IPageDataChangeListner listner)
            {
                listner.OnBeforePageDataChange(this);
            }

            DefaultFolderBehavior.DefaultDynamicViewPages.RemoveAll();
            ClientEventsService.SendEvent("ClearAllFolderViewDataCache");
        }

        /// <summary>
        /// One static ORM instance, shared by all pages, that BeforeSave uses to write the folder
        /// flag.
        /// </summary>
        private static ORM<Folder> folderOrm = new ORM<Folder>();

        public override void AfterDelete()
        {
            base.AfterDelete();
            ClearCaches();
        }

        /// <summary>
        /// Lists the folder's entity headers through the current user's context and keeps only
        /// PageData, WebPageData and FlowPageData entries. It loads each of those entities and
        /// compares its EntityName with this page's name using ==, so the match is case-sensitive.
        /// It returns at most one Fatal issue, tied to EntityName.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            AbstractEntity abstractEntity = AbstractEntity.GetEntityById(this.EntityFolderID);

            bool nameConflicts = false;
            EntityHeaderData[] siblings = FolderService.Instance.GetAllEntities(UserContextHolder.GetCurrent(), this.EntityFolderID);
            siblings = siblings
                .Where(h => h.ShortTypeName == typeof(PageData).Name || h.ShortTypeName == typeof(WebPageData).Name || h.ShortTypeName == typeof(FlowPageData).Name)
                .ToArray();

            List<AbstractPageData> pages = new List<AbstractPageData>();
            pages.AddRange(siblings.Select(h => h.GetEntity() as AbstractPageData));

            // A new page has not been stored yet, so any page with the same name is a different
            // one. A stored page finds itself in the list, so it excludes its own id. For example,
            // re-saving "Home" matches only itself and passes, while adding a second "Home" fails.
            if (this.IsNew())
            {
                if (pages.Where(p => p.EntityName == this.EntityName).Any()) nameConflicts = true;
            }
            else
            {
                if (pages.Where(p => p.EntityName == this.EntityName && p.GetEntityId() != this.GetEntityId()).Any()) nameConflicts = true;
            }

            if (nameConflicts)
            {
                issues.Add(new ValidationIssue(this, "Page Data of this name already exists in this folder.", null, BreakLevel.Fatal, nameof(EntityName)));
            }

            return issues.ToArray();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass nameof explicitly, so CallerMemberName only applies when the method is
        /// called without an argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Concrete page that shows a web address. The category attributes group its properties under
    /// "Page Data" and "Advanced", and the Advanced group starts collapsed in the dialog.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    [Exportable]
    [CategoryClassification(0, "Page Data")]
    [CategoryClassification(1, "Advanced")]
    [CategoryInDialog("Advanced", Collapsed = true)]
    public class WebPageData : AbstractPageData, INotifyPropertyChanged
    {
        private static readonly Log log = new("Page");

        [ORMPrimaryKeyField]
        [WritableValue]
        private String pageDataID;

        [ORMField]
        [WritableValue]
        private String url;

        [ORMField]
        [WritableValue]
        private bool isRelativeToWebHost;

        /// <summary>
        /// Each Pass flag pairs with a name field. The name fields default to SessionID, FolderID,
        /// UserEmailAddress and UserID, and they appear in the dialog's "Parameters" subgroup.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool passSessionID;

        [ORMField]
        [WritableValue]
        private string sessionIDName = "SessionID";

        [ORMField]
        [WritableValue]
        private bool passFolderID;

        [ORMField]
        [WritableValue]
        private string folderIDName = "FolderID";

        [ORMField]
        [WritableValue]
        private bool passUserEmailAddress;

        [ORMField]
        [WritableValue]
        private string userEmailAddressName = "UserEmailAddress";

        [ORMField]
        [WritableValue]
        private bool passUserID;

        [ORMField]
        [WritableValue]
        private string userIDName = "UserID";

        [ORMField]
        [WritableValue]
        private bool showBorder;

        public WebPageData()
        {
        }

        /// <summary>
        /// Primary key. Unlike the other setters, this one raises no PropertyChanged.
        /// </summary>
        [PropertyHidden]
        [DataMember]
        public String PageDataID
        {
            get { return pageDataID; }
            set { pageDataID = value; }
        }

        [EmptyStringRule]
        [PropertyClassification(0, "Url", "Page Data")]
        [DataMember]
        public String Url
        {
            get { return url; }
            set
            {
                url = value;
                OnPropertyChanged(nameof(Url));
            }
        }

        [PropertyClassification(2, "Is Relative To URL", "Page Data")]
        [DataMember]
        public bool IsRelativeToWebHost
        {
            get { return isRelativeToWebHost; }
            set
            {
                isRelativeToWebHost = value;
                OnPropertyChanged(nameof(IsRelativeToWebHost));
            }
        }

        [PropertyClassification(2, "Show Border", "Page Data")]
        [DataMember]
        public bool ShowBorder
        {
            get { return showBorder; }
            set
            {
                showBorder = value;
                OnPropertyChanged(nameof(ShowBorder));
            }
        }

        [PropertyClassification(1, "Pass Session ID", "Page Data", "Parameters")]
        [DataMember]
        public bool PassSessionID
        {
            get { return passSessionID; }
            set
            {
                passSessionID = value;
                OnPropertyChanged(nameof(PassSessionID));
            }
        }

        [PropertyClassification(3, "Pass Folder Id", "Page Data", "Parameters")]
        [DataMember]
        public bool PassFolderID
        {
            get { return passFolderID; }
            set
            {
                passFolderID = value;
                OnPropertyChanged(nameof(PassFolderID));
            }
        }

        [PropertyClassification(5, "Pass User Id", "Page Data", "Parameters")]
        [DataMember]
        public bool PassUserID
        {
            get { return passUserID; }
            set
            {
                passUserID = value;
                OnPropertyChanged(nameof(PassUserID));
            }
        }

        [PropertyClassification(7, "Pass Email Address", "Page Data", "Parameters")]
        [DataMember]
        public bool PassUserEmailAddress
        {
            get { return passUserEmailAddress; }
            set
            {
                passUserEmailAddress = value;
                OnPropertyChanged(nameof(PassUserEmailAddress));
            }
        }

        [PropertyClassification(2, "Session Id Name", "Page Data", "Parameters")]
        [DataMember]
        public String SessionIDName
        {
            get { return sessionIDName; }
            set
            {
                sessionIDName = value;
                OnPropertyChanged(nameof(SessionIDName));
            }
        }

        [PropertyClassification(4, "Folder Id Name", "Page Data", "Parameters")]
        [DataMember]
        public String FolderIDName
        {
            get { return folderIDName; }
            set
            {
                folderIDName = value;
                OnPropertyChanged(nameof(FolderIDName));
            }
        }

        [PropertyClassification(6, "Email Address Name", "Page Data", "Parameters")]
        [DataMember]
        public String UserEmailAddressName
        {
            get { return userEmailAddressName; }
            set
            {
                userEmailAddressName = value;
                OnPropertyChanged(nameof(UserEmailAddressName));
            }
        }

        [PropertyClassification(8, "User Id Name", "Page Data", "Parameters")]
        [DataMember]
        public String UserIDName
        {
            get { return userIDName; }
            set
            {
                userIDName = value;
                OnPropertyChanged(nameof(UserIDName));
            }
        }

        /// <summary>
        /// Returns no actions when the page has no folder or a deployment lock is on. Otherwise it
        /// offers Edit only when the caller's account has the CanEdit permission on the folder. The
        /// types argument does not affect the result.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            if (EntityFolderID == null)
            {
                return new BaseActionType[0];
            }

            if (Settings.GetSettings().DeploymentLockEnabled)
            {
                return new BaseActionType[0];
            }

            List<BaseActionType> actions = new List<BaseActionType>();

            FolderPermission folderPermission = FolderPermission.None;
            // A null folder id has already returned. An empty string skips the lookup, leaves the
            // permission at None and so yields no actions.
            if (!String.IsNullOrEmpty(EntityFolderID))
            {
                // The lookup runs under a SystemUserContext, so reading the account's effective
                // permission does not depend on the caller's own rights, and the caller's account
                // id selects whose permission is computed.
                folderPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, userContext.GetAccount().AccountID);
            }

            // A flag mask test. Masking with CanEdit gives back CanEdit only if that bit is set,
            // so a permission that combines CanEdit with other flags still passes.
            if (FolderPermission.CanEdit == (FolderPermission.CanEdit & folderPermission))
            {
                actions.Add(new EditEntityAction(typeof(WebPageData), "Edit Page Data", null));
            }

            return actions.ToArray();
        }
    }
}
