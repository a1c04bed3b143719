/*
 * Registers four report data sources under the "Infrastructure/Encryption" category.
 * KeysDataSource lists the keys returned by EncryptionKeys.Instance, shaped by ReportKeyData. The
 * other three are ORM-backed sources over the history, issue and audit entities. Each of those
 * three sets ExposeActions, and the history and issue entities define actions of their own.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper.Encryption {
    [AutoRegisterReportElement("Encryption Keys", new string[] {"Infrastructure/Encryption"})]
    [Writable]
    public class KeysDataSource : ObjectCustomDataSource<ReportKeyData> {
        // The array from EncryptionKeys.Instance is returned as it comes, with nothing added or
        // filtered here.
        public override object[] GetObjectsForReport() {
            object[] keys = EncryptionKeys.Instance.GetKeysForReportDataSource();
            return keys;
        }
    }
    
    /// <summary>
    /// Only the properties marked DataMember take part in data contract serialization. These are
    /// all four.
    /// </summary>
    [DataContract]
    public class ReportKeyData {
        /// <summary>
        /// The parameterless constructor leaves the strings null and Length zero.
        /// </summary>
        public ReportKeyData() { }
        /// <summary>
        /// categoryName is stored as Name, so a key's category becomes the row name in the report.
        /// </summary>
        public ReportKeyData(string categoryName, string algorithmName, int length, string check) {
            this.Name = categoryName;
            this.AlgorithmName = algorithmName;
            this.Length = length;
            this.Check = check;
        }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string AlgorithmName { get; set; }
        [DataMember]
        public int Length { get; set; }
        [DataMember]
        public string Check { get; set; }
    }

    [AutoRegisterReportElement("Encryption Key Change History", new string[] { "Infrastructure/Encryption" }), Writable]
    public class EncryptionKeyChangeHistoryDataSource : BaseORMReportSource<EncryptionKeyChangeHistory> {
        public EncryptionKeyChangeHistoryDataSource()
        {
            this.ExposeActions = true;
        }
    }
    
    [AutoRegisterReportElement("Encryption Key Change Issues", new string[] { "Infrastructure/Encryption" }), Writable]
    public class EncryptionKeyChangeIssueDataSource : BaseORMReportSource<EncryptionKeyChangeIssue> {
        public EncryptionKeyChangeIssueDataSource()
        {
            this.ExposeActions = true;
        }
    }
    
    [AutoRegisterReportElement("Encryption Key Change Audit", new string[] { "Infrastructure/Encryption" }), Writable]
    public class EncryptionKeyChangeAuditHistoryDataSource : BaseORMReportSource<EncryptionKeyChangeAuditHistory> {
        public EncryptionKeyChangeAuditHistoryDataSource()
        {
            this.ExposeActions = true;
        }
    }
}
