using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using Decisions.DesignerRepository;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.DesignerRepository;
using TorveNor;

namespace Decisions.DesignerRepository.Client
{
    //do NOT make this class internal as it is referenced in the
    //config file for the Studio
    public static class ClientRepositoryConstants
    {
        /// <summary>
        /// ROOT_FOLDER_ID is the fixed id under which the client repository folder is created and
        /// checked.
        /// </summary>
        public const string ROOT_FOLDER_NAME = "Repository";
        public const string ROOT_FOLDER_ID = "CLIENT_REPOSITORY_FOLDER_ID";

        public const string REPOSITORY_CONTACT_TYPE_ID = "CONTACTTYPE.REPOSITORY";

        /// <summary>
        /// Not const, so it can be reassigned at runtime, unlike the other ids.
        /// </summary>
        public static string APPLICATION_STORAGE_DATA_FOLDER_ID = "APPLICATION_STORAGE_DATA_FOLDER_ID";
    }
}
