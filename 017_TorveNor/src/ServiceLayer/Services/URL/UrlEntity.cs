/*
 * Models a URL as a folder entity whose address is kept in the inherited EntityName next to its
 * own string primary key, with both marked for export and writing.
 */
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;


namespace TorveNor.ServiceLayer.Services.URL
{
    [Exportable]
    [Writable]
    public class UrlEntity : AbstractFolderEntity
    {
        [ORMPrimaryKeyField()]
        [WritableValue]
        string urlEntityId;

        public string UrlEntityId
        {
            get
            {
                return urlEntityId;
            }
            set
            {
                urlEntityId = value;
            }
        }

        /// <summary>
        /// Url is an alias of EntityName, so renaming the entity changes the URL and vice versa.
        /// </summary>
        public string Url 
        {
            get
            {
                return this.EntityName;
            }
            set
            {
                this.EntityName = value;
            }
        }
    }
}
