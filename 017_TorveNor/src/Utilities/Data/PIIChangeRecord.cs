/*
 * Keeps one row in table pii_change_history for each call to InsertPIIChangeRecord, holding the
 * type name, field name, WasSet flag, time and current user's email address. The same rows are
 * exposed to reports through PIIChangeHistoryDataSource under "Infrastructure", which reads them
 * with GetAll. Both inserting and reading go through one static ORM instance.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Utilities.Data
{
    [AutoRegisterReportElement("PII Change History", new String[]
    {
        "Infrastructure"
    })]
    public class PIIChangeHistoryDataSource : ObjectCustomDataSource<PIIChangeRecord>
    {
        public override object[] GetObjectsForReport()
        {
            return PIIChangeRecord.GetAll();
        }
    }

    [ORMEntity("pii_change_history", CachePolicy = ORMCachePolicy.DoNotCache)]
    public class PIIChangeRecord : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private string id;
        [ORMField]
        private string fullTypeName;
        [ORMField]
        private string fieldName;
        [ORMField]
        private bool wasSet;
        [ORMField]
        private DateTime dateModified;
        [ORMField]
        private string modifiedBy;

        public string Id { get => id; set => id = value; }
        public string FullTypeName { get => fullTypeName; set => fullTypeName = value; }
        public string FieldName { get => fieldName; set => fieldName = value; }
        public bool WasSet { get => wasSet; set => wasSet = value; }
        public DateTime DateModified { get => dateModified; set => dateModified = value; }
        public string ModifiedBy { get => modifiedBy; set => modifiedBy = value; }
        
        public static PIIChangeRecord InsertPIIChangeRecord(string FullTypeName, string FieldName, bool WasSet)
        {
            // Id is a new GUID string, so two records never share a key, even for the same type
            // and field.
            PIIChangeRecord changeRecord = new PIIChangeRecord()
            {
                Id = System.Guid.NewGuid().ToString(),
                FullTypeName = FullTypeName,
                FieldName = FieldName,
                WasSet = WasSet,
                DateModified = DateUtilities.FastNow(),
                ModifiedBy = UserContextHolder.GetCurrent().GetAccount().EmailAddress
            };
            // The record goes to AutoBatchInsert with a 30-second TimeSpan rather than through an
            // immediate insert, and the same instance is returned to the caller.
            ormPII.AutoBatchInsert(changeRecord, TimeSpan.FromSeconds(30));
            return changeRecord;
        }

        internal static PIIChangeRecord[] GetAll()
        {
            // this is for reports only
            return ormPII.Fetch(false, false);
        }

        /// <summary>
        /// A single ORM instance shared by InsertPIIChangeRecord and GetAll.
        /// </summary>
        static ORM<PIIChangeRecord> ormPII = new ORM<PIIChangeRecord>();
    }
}
