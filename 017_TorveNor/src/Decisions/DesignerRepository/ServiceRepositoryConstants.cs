/*
 * Collects the names, ids, file names and resource-type strings shared by repository code, and
 * detects whether the remote repository service type can be loaded.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace Decisions.DesignerRepository
{
    public class ServiceRepositoryConstants
    {
        #region First Time Initialization
        /// <summary>
        /// Unlike the const members below, these four are mutable static fields, so code can
        /// reassign them at runtime.
        /// </summary>
        public static string REPOSITORY_ADMIN_NAME = "Repository Administrators";
        public static string REPOSITORY_USERS_NAME = "Repository Users";

        public static string REPOSITORY_ADMIN_ID = "REPOSITORY_ADMINISTRATORS_GROUP_ID";
        public static string REPOSITORY_USERS_ID = "REPOSITORY_USERS_GROUP_ID";
        #endregion

        public const string LOCAL_ROOT_FOLDER_ID = "LOCAL_REPOSITORY_FOLDER_ID";
        public const string REMOTE_ROOT_FOLDER_ID = "REPOSITORY_FOLDER_ID";
        public const string LOCAL_SERVER_NAME = "Local Server";

        public const string REPOSITORY_FLOWS_FOLDER = "2a705a62-36df-11e5-bf20-d850e6bbcdbe";
        public const string LOCAL_ROOT_FOLDER_NAME = "Configuration Change Storage";
        public const string ROOT_FOLDER_NAME = "Designer Repository";

        public const string DEFAULT_BRANCH = "Trunk";
        public const string REVISION_PREFIX = "R-";

        public const string MODULE_RESOURCE_ID = "MODULE_RESOURCE_LIST_ID";
        public const string REPOSITORY_RESOURCE_ID = "REPOSITORY_RESOURCE_LIST_ID";

        public const string LOCAL_MODULE_DATA_FILE_NAME = "Torsanix.Local.zip";
        public const string LESS_STYLE_DATA_FILE_NAME = "LessStyles.zip";
        public const string CODEBUCKETS_FILE_NAME = "GeneratedCodeBuckets.dll";

        public const string MODULE_RESOURCE_TYPE = "Module";
        public const string LOCAL_MODULE_RESOURCE_TYPE = "Torsanix.Local";
        public const string LESS_STYLE_RESOURCE_TYPE = "LessStyles";

        public const string CODE_BUCKET_ASSEMBLY_RESOURCE_TYPE = "CodeBucketAssembly";

        /// <summary>
        /// Always resolves to the remote root id, never to LOCAL_ROOT_FOLDER_ID.
        /// </summary>
        public static string ROOT_FOLDER_ID => REMOTE_ROOT_FOLDER_ID;

        /// <summary>
        /// True only when TypeUtilities finds a type with this full name; the property keeps no
        /// result of its own, so each read calls the lookup again.
        /// </summary>
        public static bool IsRemoteRepository
        {
            get { return TypeUtilities.FindTypeByFullName("Decisions.DesignerRepository.DesignerRepositoryService", true) != null; }
        }
    }
}
