/*
 * Stores, as an ORM extension of ElementRegistration, the folder and report identifiers a report
 * came from, and holds one cache keyed by string that every instance shares. Saving or deleting
 * any such extension record replaces that cache with a fresh empty one, so later lookups start
 * from nothing.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Design.Report
{
    [ExtensionForType(typeof(ElementRegistration))]
    [Exportable]
    [Writable]
    public class ReportLocationExtensionData :
        AbstractEntityExtensionData
    {
        /// <summary>
        /// ORMField marks the field for persistence and WritableValue for the Writable machinery;
        /// the property itself carries neither.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string sourceFolderId;
        public string SourceFolderId
        {
            get { return sourceFolderId; }
            set { sourceFolderId = value; }
        }

        [ORMField]
        [WritableValue]
        private string sourceReportId;
        public string SourceReportId
        {
            get { return sourceReportId; }
            set { sourceReportId = value; }
        }

        /// <summary>
        /// Internal and static, so it is shared across instances; both TimeBoundCache arguments are
        /// 600 seconds, that is ten minutes.
        /// </summary>
        internal static TimeBoundCache<string, object> userReportsByFolder = new TimeBoundCache<string, object>(TimeSpan.FromSeconds(600), TimeSpan.FromSeconds(600));

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        public override void AfterSave()
        {
            base.AfterSave();
            // Replaces the cache instead of clearing it, after base.AfterSave has run; AfterDelete
            // below does the same.
            userReportsByFolder = new TimeBoundCache<string, object>(TimeSpan.FromSeconds(600), TimeSpan.FromSeconds(600));
        }

        public override void AfterDelete()
        {
            base.AfterDelete();
            userReportsByFolder = new TimeBoundCache<string, object>(TimeSpan.FromSeconds(600), TimeSpan.FromSeconds(600));
        }
    }
}
