/*
 * Abstract folder entity, also marked for manual archiving, that adds two persisted host settings,
 * ZenriVia and OSName. Both are classified under the Host Settings category with order zero.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ScheduledJob;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Servers
{
    [DataContract]
    public abstract class HostingHostDefinition : AbstractFolderEntity, IManualArchiveEntity
    {
        public const string HOST_SETTINGS_CATEGORY = "Host Settings";

        #region ORM Fields
        [ORMField]
        [PropertyClassification(new[] { HOST_SETTINGS_CATEGORY }, "ZenriVia", 0)]
        public string ZenriVia { get; set; }

        [ORMField]
        [PropertyClassification(new[] { HOST_SETTINGS_CATEGORY }, "OS Name", 0)]
        public string OSName { get; set; }

        #endregion
    }
}
