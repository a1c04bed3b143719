/*
 * Persists one ORM record per installed app, keyed by a private id; AppStorage marks a fetched
 * module installed when both its module name and store id match a record.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.DesignerRepository.Client.AppStore
{
    [ORMEntity()]
    public class InstalledApp : BaseORMEntity
    {
        [ORMPrimaryKeyField()]
        private string id;

        /// <summary>
        /// this has to be unique, 
        /// </summary>
        [ORMField("module_name")]
        public string ModuleName { get; set; }
        [ORMField("store_id")]
        public string StoreId { get; set; }
    }
}
