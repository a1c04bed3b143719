/*
 * Describes a help record as an ORM entity. Each private field carries an ORM attribute, and id is
 * marked as the primary key. The public properties only read and write those fields; nothing in
 * the class validates or changes the values.
 */
using TorveNor.ServiceLayer.Services.Folder;
using System.Data.Common;
using System.Web;
using TorveNor.Data.ORMapper;
using System.Drawing.Imaging;
using System.IO.Compression;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Properties
{
    [ORMEntity]
    public class HelpDataServiceStorage : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        string id;

        [ORMField]
        string description;

        [ORMField]
        string url;

        [ORMField]
        string linkName;

        /// <summary>
        /// Only stored and exposed here; nothing in this class reads or sets it on its own.
        /// </summary>
        [ORMField]
        bool waitingOnData;

        public HelpDataServiceStorage()
        {
        }

        public string Id
        {
            get { return this.id; }
            set { id = value; }
        }

        public string Description
        {
            get { return this.description; }
            set { description = value; }
        }

        public string Url
        {
            get { return this.url; }
            set { url = value; }
        }

        public string LinkName
        {
            get { return this.linkName; }
            set { linkName = value; }
        }

        public bool WaitingOnData
        {
            get { return this.waitingOnData; }
            set { waitingOnData = value; }
        }
    }
}
