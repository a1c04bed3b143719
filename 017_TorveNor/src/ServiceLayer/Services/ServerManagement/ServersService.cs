/*
 * Keeps the server registry: servers are saved as entities placed in group folders, and a group is
 * a folder whose extension data holds the group URL. Initialize creates the default group folder
 * that RegisterServer falls back to when no group or folder is given. The current server's name,
 * type and portal URL come from the shared Settings object, which SetCurrentServerType also writes
 * back. UpdateInfoForAllServers reaches each stored server through InterServerCommunicationProxy
 * and copies machine name, version and processor count onto it.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServerManagement.Groups;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// Registry of the hosting servers and their groups. Servers are kept in the folders of their
    /// groups; a server registered without a group goes to the default group.
    /// </summary>
    [AutoRegisterService("ServersService", typeof(IServersService))]
    [RegisterUser]
    public class ServersService : BaseEntityService<Server>, IServersService, IInitializableService
    {
        /// <summary>
        /// One logger shared by all instances; used for the registration line and for the
        /// per-server update warnings.
        /// </summary>
        private static Log log = new Log(typeof(ServersService));

        public static IServersService Instance
        {
            // Resolved through ServicesHolder; the delegate supplies a new ServersService when the
            // holder has to create one.
            get { return ServicesHolder.GetService<IServersService>(delegate { return new ServersService(); }); }
        }

        /// <summary>
        /// Makes sure the default server group exists, with the portal base URL as its URL. The
        /// group folder sits in the root folder.
        /// </summary>
        public void Initialize()
        {
            ORM<Folder.Folder> orm = new ORM<Folder.Folder>();
            // Fetched by the fixed default group id, so a repeated call finds the folder made by
            // an earlier run and creates nothing.
            Folder.Folder folder = orm.Fetch(ServerGroupData.DEFAULT_GROUP_FOLDER_ID, false, false);
            if (folder == null)
            {
                // A missing folder is created under the root folder with the group behavior type
                // and the current portal base URL, then stored.
                folder = new Folder.Folder(ServerGroupData.DEFAULT_GROUP_FOLDER_ID, "Default Server Group", Constants.ROOT_FOLDER_ID)
                {
                    FolderBehaviorType = typeof(ServerGroupFolderBehavior).FullName,
                    ExtensionData = new ServerGroupData { Url = Settings.GetSettings().PortalBaseUrl }
                };
                folder.Store();
            }
            else if (folder.GetExtensionData<ServerGroupData>() == null)
            {
                // A folder that exists but has no group data gets it added. A folder that already
                // has data is left as is, so a later change of PortalBaseUrl does not reach it.
                folder.ExtensionData = new ServerGroupData { Url = Settings.GetSettings().PortalBaseUrl };
                folder.Store();
            }
        }

        /// <summary>
        /// A server picking its group by name goes to that group's folder; one without a folder
        /// goes to the default group. A missing address becomes the server name.
        /// </summary>
        public void RegisterServer(AbstractUserContext context, Server server)
        {
            // Both the server and its name are required; the name is also the fallback address and
            // appears in the log line.
            if (server == null)
                throw new ArgumentNullException("server");
            if (string.IsNullOrEmpty(server.ServerName))
                throw new ArgumentNullException("server.ServerName");

            // Picking a group by name replaces any EntityFolderID already on the server. PickGroup
            // with an empty name leaves the folder untouched.
            if (server.PickGroup && !string.IsNullOrEmpty(server.GroupName))
            {
                // An unknown group name throws before anything is saved.
                ServerGroupData group = ServerGroupData.GetByName(server.GroupName);
                if (group == null)
                    throw new LoggedException("Server group is not found by name: " + server.GroupName);
                server.EntityFolderID = group.EntityId;
            }
            // Runs after the group step, so the default applies only when no group was picked and
            // no folder was set. Example: PickGroup false and an empty EntityFolderID give
            // DEFAULT_GROUP_FOLDER_ID.
            if (string.IsNullOrEmpty(server.EntityFolderID))
            {
                server.EntityFolderID = ServerGroupData.DEFAULT_GROUP_FOLDER_ID;
            }
            if (string.IsNullOrEmpty(server.DefaultAddress))
            {
                // Example: a server named web01 with no address is saved with web01 as its
                // DefaultAddress.
                server.DefaultAddress = server.ServerName;
            }

            log.Info("registering server '{0}' in folder '{1}'", server.ServerName, server.EntityFolderID);
            // The server passed in is changed in place before saving, so the caller sees the
            // resolved folder and address.
            Save(context, server);
        }

        public ServerType GetCurrentServerType(AbstractUserContext userContext)
        {
            ServerType serverType;
            // A missing or unknown name in the settings yields default(ServerType) instead of an
            // error.
            if (Enum.TryParse(Settings.GetSettings().ServerType, out serverType))
                return serverType;
            return default(ServerType);
        }

        public void SetCurrentServerType(AbstractUserContext userContext, ServerType serverType)
        {
            // Stores the enum name, which GetCurrentServerType parses back. The settings are saved
            // right away.
            Settings.GetSettings().ServerType = serverType.ToString();
            Settings.SaveSettings();
        }

        public Server GetCurrentServer(AbstractUserContext userContext)
        {
            return GetServerByName(userContext, Settings.GetSettings().ServerName);
        }

        public Server GetServerByName(AbstractUserContext userContext, string serverName)
        {
            // A null or empty name returns null without a lookup. Otherwise the name itself is the
            // key passed to GetByID.
            if (string.IsNullOrEmpty(serverName))
                return null;
            return GetByID(userContext, serverName);
        }

        public HostingServerInfo GetCurrentHostingServerInfo()
        {
            // Built from local settings and the process environment only. Version is the version
            // of the assembly that holds ServersService.
            return new HostingServerInfo
            {
                ServerName = Settings.GetSettings().ServerName,
                MachineName = Environment.MachineName,
                Version = typeof(ServersService).Assembly.GetName().Version.ToString(),
                ProcessorCount = Environment.ProcessorCount,
                PortalBaseUrl = Settings.GetSettings().PortalBaseUrl
            };
        }

        public string GetCurrentDatabaseServerName(AbstractUserContext user)
        {
            // Taken from the connection string in the settings, not by querying the database.
            return InstanceDatabaseConnectionHelper.GetDatabaseServerName(Settings.GetSettings().GetDatabaseConnectionString());
        }

        /// <summary>
        /// Asks every registered server for its info and stores it; a server that does not answer
        /// is logged and skipped.
        /// </summary>
        public void UpdateInfoForAllServers(AbstractUserContext user)
        {
            foreach (Server server in GetAll(user))
            {
                // The try covers both the remote call and the save, so one unreachable server or
                // one failed save does not stop the loop.
                try
                {
                    HostingServerInfo info = InterServerCommunicationProxy.GetHostingServerInfo(server);
                    // A null answer skips the server without saving or logging.
                    if (info == null)
                        continue;
                    server.MachineName = info.MachineName;
                    server.Version = info.Version;
                    server.ProcessorCount = info.ProcessorCount;
                    // Only these three fields are refreshed; the rest of the stored server stays
                    // as loaded.
                    Save(user, server);
                }
                catch (Exception ex)
                {
                    log.Warn(ex, "Could not update info for server " + server.ServerName);
                }
            }
        }

        /// <summary>
        /// Creates the group folder beside the default group, with its data.
        /// </summary>
        public void CreateServerGroup(AbstractUserContext user, ServerGroupInfo serverGroupInfo)
        {
            if (serverGroupInfo == null)
                throw new ArgumentNullException("serverGroupInfo");
            if (string.IsNullOrEmpty(serverGroupInfo.Name))
                throw new ArgumentNullException("serverGroupInfo.Name");
            // An exact duplicate name is rejected before any folder is made.
            if (ServerGroupData.GetAllGroupNames().Contains(serverGroupInfo.Name))
                throw new BusinessRuleException("Server group already exists: " + serverGroupInfo.Name);

            Folder.Folder defaultGroup = new ORM<Folder.Folder>().Fetch(ServerGroupData.DEFAULT_GROUP_FOLDER_ID, false, false);
            // The new folder takes the parent of the default group folder, or the root folder when
            // there is no default group folder.
            Folder.Folder folder = new Folder.Folder(serverGroupInfo.Name, defaultGroup != null ? defaultGroup.EntityFolderID : Constants.ROOT_FOLDER_ID)
            {
                EntityDescription = serverGroupInfo.Description,
                FolderBehaviorType = typeof(ServerGroupFolderBehavior).FullName,
                ExtensionData = new ServerGroupData { Url = serverGroupInfo.Url }
            };
            // The group URL is whatever the caller supplied; unlike Initialize, no portal URL is
            // filled in.
            folder.Store();
        }
    }
}
