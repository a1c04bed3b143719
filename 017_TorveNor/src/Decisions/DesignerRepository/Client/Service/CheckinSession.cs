/*
 * Data contracts passed between the designer repository client and its callers for check-in and
 * checkout sessions. CheckoutSession is also an ORM entity keyed by checkout_id; the other classes
 * are serializable carriers filled by the check-in and checkout jobs and by CommitCheckin.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using Decisions.DesignerRepository.Client.Service;
using RenroNix;

namespace Decisions.DesignerRepository.Client.Service
{
    /// <summary>
    /// Stored record of a checkout, linking its checkout ID to an import session, a revision, an
    /// optional as-of date, a destination directory, a module and a branch.
    /// </summary>
    [DataContract]
    [Writable]
    [ORMEntity()]
    public class CheckoutSession: BaseORMEntity
    {
        [DataMember]
        [ORMPrimaryKeyField("checkout_id")]
        public String checkoutId { get; set; }

        [DataMember]
        [ORMField]
        public String importSessionId { get; set; }

        [DataMember]
        [ORMField]
        public String revisionId { get; set; }

        /// <summary>
        /// Nullable, so a checkout may have no as-of date.
        /// </summary>
        [DataMember]
        [ORMField]
        public DateTime? asOfDate { get; set; }

        [DataMember]
        [ORMField]
        public String destinationDirectory { get; set; }

        [DataMember]
        [ORMField]
        public String moduleName { get; set; }

        [DataMember]
        [ORMField]
        public String branchName { get; set; }
    }

    /// <summary>
    /// Filled by CheckoutRepositoryResourcesJob from the import directory; unlike the check-in
    /// stats, it has no total or in-progress count.
    /// </summary>
    [DataContract]
    public class CheckoutRepositoryResourcesStats
    {
        [DataMember]
        public int ToImport { get; set; }

        [DataMember]
        public int Imported { get; set; }

        [DataMember]
        public ResourceDownloadStatus[] ImportedStatus { get; set; }

        [DataMember]
        public int Error { get; set; }
    }

    /// <summary>
    /// One row of progress display shared by check-in and checkout; the jobs set ErrorMessage only
    /// for rows whose Status is "Error".
    /// </summary>
    [DataContract]
    public class ResourceDownloadStatus
    {
        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public String Status { get; set; }

        [DataMember]
        public String ErrorMessage { get; set; }
    }

    /// <summary>
    /// TotalCount is filled as the sum of the other four counts.
    /// </summary>
    [DataContract]
    public class CheckinRepositoryResourcesStats {
        [DataMember]
        public int ToCheckin { get; set; }

        [DataMember]
        public int CheckingIn { get; set; }

        [DataMember]
        public int CheckedIn { get; set; }

        [DataMember]
        public ResourceDownloadStatus[] CheckinStatus { get; set; }

        [DataMember]
        public int Error { get; set; }

        [DataMember]
        public int TotalCount { get; set; }
    }

    /// <summary>
    /// Session state kept in DesignerRepositoryClientService.checkinSessions; exportDirectory holds
    /// the marker files, infos drives CommitCheckin, and CommitCheckin returns errors.
    /// </summary>
    [DataContract]
    public class CheckinSession
    {
        [DataMember]
        public String revisionId { get; set; }

        [DataMember]
        public String exportDirectory { get; set; }

        [DataMember]
        public String moduleName { get; set; }

        [DataMember]
        public String branchName { get; set; }

        [DataMember]
        public ResourceCheckinInfo[] infos { get; set; }

        [DataMember]
        public String notes { get; set; }

        /// <summary>
        /// Picks ForceUpdateModuleFile over UpdateModuleFile for every item of the session.
        /// </summary>
        [DataMember]
        public bool forceCheckin { get; set; }

        [DataMember]
        public List<String> errors { get; set; }
    }

    /// <summary>
    /// Total counts only new or updated resources found locally at commit; TypeStats breaks that
    /// count down by type name.
    /// </summary>
    [DataContract]
    public class CheckinTypeStats
    {
        [DataMember]
        public int Total { get; set; }
        [DataMember]
        public CheckinTypeStatistic[] TypeStats { get; set; }
    }

    [DataContract]
    public class CheckinTypeStatistic
    {
        [DataMember]
        public String TypeName { get; set; }
        [DataMember]
        public int Count { get; set; }
    }

    /// <summary>
    /// Returned by CommitCheckin; for an unknown session only Errors is set.
    /// </summary>
    [DataContract]
    public class CheckinResultStats
    {
        [DataMember]
        public String RevisionId { get; set; }

        [DataMember]
        public CheckinTypeStats Statistics { get; set; }

        [DataMember]
        public String[] Errors { get; set; }
    }
}
