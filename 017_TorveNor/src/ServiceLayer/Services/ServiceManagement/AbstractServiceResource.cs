/*
 * Persists files that modules deploy as folder entities, such as web, CLI, Silverlight and agent
 * libraries and web page files. Each record's key is the concrete type's full name plus the file
 * name. MakeID builds that key, BeforeSave assigns it to new entities and removes the cache entry
 * under an old key, and GetByFileName rebuilds it to fetch a record. GetFile maps a record to a
 * path on disk through GetResourceDirName. Most subclasses supply their own action list and a
 * static remover that passes the entity id to IServiceInstaller with their InstallType, and
 * ShowAction hides any action whose name starts with Delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Xml.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Module;
using System.IO;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Accounts;
using System.Reflection;
using TorveNor.ServiceLayer.Services.Logging;
using TorveNor.Utilities;
using System.IO.Compression;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [ORMEntity]
    [ORMTablePrefix("module_resource")]
    public abstract class AbstractServiceResource:
        AbstractFolderEntity, IPlatformEntityActionFilter
	{
        [ORMField]
        string fileName;
        [ORMField]
        string moduleName;
        [ORMField]
        long fileSize;

        [ORMPrimaryKeyField]
        string Id;

        public string FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                this.fileName = value;
            }
        }
        public string ModuleName
        {
            get
            {
                return this.moduleName;
            }
            set
            {
                this.moduleName = value;
            }
        }
        public long FileSize
        {
            get
            {
                return this.fileSize;
            }
            set
            {
                this.fileSize = value;
            }
        }
        /// <summary>
        /// Example: WebLibrary with "a.dll" gives
        /// "TorveNor.ServiceLayer.Services.ServiceManagement.WebLibrary/a.dll". The same file name
        /// under two resource types yields two distinct keys.
        /// </summary>
        public static string MakeID(Type t, string fileName)
        {
            return t.FullName + "/" + fileName;
        }
        /// <summary>
        /// Runs the base save hook first, then requires a FileName because the key is built from
        /// it.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            if (this.FileName == null)
            {
                throw new LoggedException("FileName cannot be null");
            }

            // The key comes from the runtime type, so each subclass has its own key space.
            string id = MakeID(GetType(), this.FileName);
            bool didIDChange = false;

            // Only new entities are re-keyed; a saved entity keeps its Id even if FileName has
            // changed since it was saved.
            if (this.IsNew())
            {
                // A preset Id or primary-key value that differs from the computed key marks a
                // change. For example, Id ".../WebLibrary/old.dll" with FileName "new.dll" sets
                // the flag.
                if (this.Id != null && (!id.Equals(this.Id)))
                {
                    didIDChange = true;
                }
                if (this.GetPrimaryKeyValue(false) != null && (!id.Equals(this.Id)))
                {
                    didIDChange = true;
                }
                // When no key is set yet, the computed key is taken directly, with no cache work.
                if (this.Id == null && this.GetPrimaryKeyValue(false) == null)
                {
                    this.Id = id;
                }
            }

            // The cache entry is deleted under the old Id if one is set, otherwise under the
            // primary-key value. pkValueForCache is cleared before Id takes the computed key.
            if (didIDChange)
            {
                if (this.Id != null)
                {
                    EntityCacheHelper.UpdateAllCaches(this.GetType(), this.Id, UpdateType.Delete, this, null);
                }
                else
                {
                    EntityCacheHelper.UpdateAllCaches(this.GetType(), this.GetPrimaryKeyValue(false), UpdateType.Delete, this, null);
                }
                this.pkValueForCache = null;
                this.Id = id;
            }
        }
        /// <summary>
        /// Overridden with an empty body, so the base handling of a primary-key change does not run
        /// for resources; key moves are handled in BeforeSave.
        /// </summary>
        protected override void CheckPKChange(string pkValueOnProperty)
        {

        }
        
        /// <summary>
        /// Builds &lt;module deploy path&gt;/&lt;resource dir&gt;/&lt;fileName&gt; when ModuleName
        /// is set, otherwise ./lib/&lt;resource dir&gt;/&lt;fileName&gt; relative to the current
        /// directory. For example, a WebPagesFile "home.cshtml" with no module gives
        /// ./lib/WebPages/home.cshtml. The FileInfo is returned whether or not the file exists.
        /// </summary>
        public System.IO.FileInfo GetFile()
        {
            string fullFileName;
            if (this.ModuleName != null)
                fullFileName = Path.Combine(Path.Combine(ModulePath.GetDeployPath(ModuleName, false), GetResourceDirName(GetType())), this.fileName);
            else
                fullFileName = Path.Combine(Path.Combine("./lib", GetResourceDirName(GetType())), this.fileName);
            return new FileInfo(fullFileName);
        }
        /// <summary>
        /// Matches exact types only, so a subclass of WebLibrary is not mapped. JSProxyFile and
        /// ServiceLibrary reach the NotSupportedException, and so does GetFile on them.
        /// </summary>
        public static string GetResourceDirName(Type resourceType)
        {
            if (resourceType == null)
                throw new ArgumentNullException("resourceType");

            if (!typeof(AbstractServiceResource).IsAssignableFrom(resourceType))
                throw new ArgumentException(string.Format("type '{0}' is not a resource type", resourceType), "resourceType");

            if (resourceType == typeof(WebLibrary))
                return "MvcDlls";
            if (resourceType == typeof(WebPagesFile))
                return "WebPages";
            if (resourceType == typeof(CliLibrary))
                return "CLIDlls";
            if (resourceType == typeof(SilverLightLibrary))
                return "SilverlightDlls";
            if (resourceType == typeof(AgentLibrary))
                return "AgentDlls";

            throw new NotSupportedException(string.Format("resource type is not supported '{0}' or is not a resource type", resourceType));
        }
        /// <summary>
        /// The key is built from T, not from the stored runtime type, so T must be the exact
        /// subclass the record was saved as.
        /// </summary>
        public static T GetByFileName<T>(string fileName)
            where T:AbstractServiceResource
        {
            return new ORM<T>().Fetch(MakeID(typeof(T), fileName), false, false);
        }
        /// <summary>
        /// Returns false for any action whose name begins with "Delete" and true for all others,
        /// including "Remove Plugin".
        /// </summary>
        public bool ShowAction(IPlatformEntity entity, BaseActionType action)
        {
            if (action.Name.StartsWith("Delete"))
            {
                return false;
            }

            return true;
        }
        protected AbstractServiceResource() : base() { }
    }

    [ORMEntity]
    public class WebLibrary : AbstractServiceResource
    {
        
        /// <summary>
        /// Always returns an empty array after looking up the caller's account, admin right and
        /// folder permission.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            Account userAccount = userContext.GetAccount();
            bool isPortalAdmin = userAccount.GetUserRights<PortalAdministratorModuleRight>() != null;
            FolderPermission accountPermissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, userAccount.AccountID);

            return actions.ToArray();
        }

        /// <summary>
        /// Uninstalls through the installer service with InstallType.WebLibrary and the given
        /// entity id.
        /// </summary>
        public static void RemoveWebLibrary(AbstractUserContext userContext, string entityId)
        {
            ServicesHolder.GetService<IServiceInstaller>().UninstallService(userContext, InstallType.WebLibrary, entityId);
        }
    }
    
    [ORMEntity("silver_light", OldNameWasDefault = true)]
    public class SilverLightLibrary : AbstractServiceResource
    {
        /// <summary>
        /// Offers no actions for Silverlight libraries.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            return actions.ToArray();
        }
		
        /// <summary>
        /// Uninstalls through the installer service with InstallType.SilverLightLibrary.
        /// </summary>
        public static void RemoveSilverLightLibrary(AbstractUserContext userContext, string entityId)
        {
            ServicesHolder.GetService<IServiceInstaller>().UninstallService(userContext, InstallType.SilverLightLibrary, entityId);
        }
    }

    [ORMEntity]
    public class WebPagesFile : AbstractServiceResource
    {
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            Account userAccount = userContext.GetAccount();
            bool isPortalAdmin = userAccount.GetUserRights<PortalAdministratorModuleRight>() != null;
            // The permission is resolved under a system context, for the caller's account on this
            // entity's folder.
            FolderPermission accountPermissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, userAccount.AccountID);

            // Adds the action for portal administrators or when the permission has the 64 bit set.
            // A value of 65 gives 64 & 65 = 64 and shows it; a value of 63 gives 0 and hides it.
            if (isPortalAdmin || 64 == (64 & (int)accountPermissions))
            {
                // The action is bound through InvokeServiceMethod to RemoveWebPagesFile, which
                // uninstalls with InstallType.WebPages.
                actions.Add(new YesNoAction("Remove Plugin", "", new InvokeServiceMethod(WebPagesFile.RemoveWebPagesFile), "Remove Plugin", "Are you sure you want to remove this plugin ?"));
            }
            return actions.ToArray();
        }
        public static void RemoveWebPagesFile(AbstractUserContext userContext, string entityId)
        {
            ServicesHolder.GetService<IServiceInstaller>().UninstallService(userContext, InstallType.WebPages, entityId);
        }
    }

    /// <summary>
    /// Adds nothing to the base class, and GetResourceDirName has no directory for it.
    /// </summary>
    [ORMEntity]
    public class JSProxyFile : AbstractServiceResource
    {

    }


    [ORMEntity]
    public class CliLibrary : AbstractServiceResource
    {
        /// <summary>
        /// Like WebLibrary, always returns an empty array after the same lookups.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            Account userAccount = userContext.GetAccount();
            bool isPortalAdmin = userAccount.GetUserRights<PortalAdministratorModuleRight>() != null;
            FolderPermission accountPermissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, userAccount.AccountID);

            return actions.ToArray();
        }

        /// <summary>
        /// Uninstalls through the installer service with InstallType.CliLibrary.
        /// </summary>
        public static void RemoveCliLibrary(AbstractUserContext userContext, string entityId)
        {
            ServicesHolder.GetService<IServiceInstaller>().UninstallService(userContext, InstallType.CliLibrary, entityId);
        }
    }

    [ORMEntity]
    public class AgentLibrary : AbstractServiceResource
    {
        /// <summary>
        /// Always returns an empty array after the same lookups.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            Account userAccount = userContext.GetAccount();
            bool isPortalAdmin = userAccount.GetUserRights<PortalAdministratorModuleRight>() != null;
            FolderPermission accountPermissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, userAccount.AccountID);

            return actions.ToArray();
        }

        /// <summary>
        /// Uninstalls through the installer service with InstallType.AgentLibrary.
        /// </summary>
        public static void RemoveAgentLibrary(AbstractUserContext userContext, string entityId)
        {
            ServicesHolder.GetService<IServiceInstaller>().UninstallService(userContext, InstallType.AgentLibrary, entityId);
        }
	}

	/// <summary>
	/// Offers no actions, has no static remover, and has no directory in GetResourceDirName.
	/// </summary>
	[ORMEntity("service_lib", OldNameWasDefault = true)]
    public class ServiceLibrary : AbstractServiceResource
    {
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            return actions.ToArray();
        }
    }
}
