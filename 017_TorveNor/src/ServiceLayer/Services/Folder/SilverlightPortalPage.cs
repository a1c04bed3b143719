using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public class SilverlightPortalPage : ViewPageData
    {
        /// <summary>
        /// Shared across all instances for reading the registration behind TimeStamp.
        /// </summary>
        private static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

        public SilverlightPortalPage() { }
        /// <summary>
        /// A SilverlightPortalPage specifies what the folder page should look like
        /// </summary>
        /// <param name="viewPageName"></param>
        /// <param name="order"></param>
        /// <param name="viewPageId">The id of the SilverlightPortalPage configuration element</param>
        /// <param name="configurationStorageId">The id of the configuration storage item to open up</param>
        public SilverlightPortalPage(string viewPageName, int order, string viewPageId, string configurationStorageId)
            : base(viewPageName, order)
        {
            ViewPageID = viewPageId;
            ConfigurationStorageID = configurationStorageId;
        }
        public SilverlightPortalPage(string viewPageName, int order, string viewPageId, string configurationStorageId, params DisplayType[] displayType)
            : this(viewPageName, order, viewPageId, configurationStorageId)
        {
            this.DisplayType = displayType;
        }

        private string _configurationStorageId;

        /// <summary>
        /// The id of the SilverlightPortalPage configuration element
        /// </summary>
        [DataMember]
        public string ViewPageID
        {
            get;
            set;
        }

        [DataMember]
        public string ConfigurationStorageID
        {
            get;
            set;
        }
        
        /// <summary>
        /// Read from the database on every get, which includes serialization. Gives the
        /// registration's modified time in ticks, or 0 when there is no id or no record. Values set
        /// are discarded.
        /// </summary>
        [DataMember]
        public long TimeStamp {
            get {
                if (string.IsNullOrEmpty(this.ConfigurationStorageID)) {
                    return 0;
                }

                var registration = orm.Fetch(this.ConfigurationStorageID, false, false);
                if (registration != null) {
                    return registration.ModifiedDate.Ticks;
                }
                return 0;
            }
            set {}
        }
    }
}
