using System;
using System.Runtime.Serialization;

using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    /// <summary>
    /// A recorded client action at a point in time.
    /// </summary>
    [Exportable]
    [DataContract]
    [UniqueAlternateIDTrigger]
    [ORMEntity(
        "client_statistic",
        CachePolicy=ORMCachePolicy.DoNotCache,
        DoNotIndex=true
        )]
    public class ClientStatistic : BaseORMEntity
    {

        #region Level 1 Properties
        /// <summary>
        /// Unique Store Based Id.  Generate on insert.
        /// </summary>
        [DataMember]
        [ORMPrimaryKeyField(
            "entity_id"
            )]
        public string EntityId
        {
            // Column entity_id; the per-instance report shows it as "Id".
            get;
            set;
        }

        /// <summary>
        /// AKA Cookie
        /// </summary>
        [DataMember]
        [ORMField]
        public string SessionId
        {
            get;
            set;
        }

        /// <summary>
        /// Will have value if this Statistic has been or is measuring the time of an action
        /// </summary>
        [DataMember]
        [ORMField(
            "alternate_id",
            typeof(KeyFieldConverter)
            )]
        public string AlternateId
        {
            // On insert, the table trigger from UniqueAlternateIDTrigger first removes stored rows
            // that have the same non-null alternate id. Storing a record again under one alternate
            // id therefore replaces the earlier row.
            get;
            set;
        }

        /// <summary>
        /// Representation of when this event happened.
        /// </summary>
        [DataMember]
        [ORMField]
        public DateTime DateTime
        {
            get;
            set;
        }
        /// <summary>
        /// used for flow run stats.
        /// </summary>
        [DataMember]
        [ORMField]
        public DateTime? EndDateTime
        {
            // A non-null value makes BeforeSave overwrite TimeTakenInSeconds from the two
            // timestamps.
            get;
            set;
        }

        /// <summary>
        /// User Id.
        /// </summary>
        [DataMember]
        [ORMField]
        public string UserId
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the Application (if relative)
        /// </summary>
        [DataMember]
        [ORMField]
        public string ApplicationName
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the section in the application.  If only a sub section this will be empty and the sub section populated.
        /// </summary>
        [DataMember]
        [ORMField]
        public string SectionName
        {
            get;
            set;
        }

        /// <summary>
        /// Name of the sub section in the application.
        /// </summary>
        [DataMember]
        [ORMField]
        public string SubSectionName
        {
            get;
            set;
        }

        /// <summary>
        /// Name of the action that was ran.  Usually is just 'View'
        /// </summary>
        [DataMember]
        [ORMField]
        public string ActionName
        {
            get;
            set;
        }

        /// <summary>
        /// The time taken of the item measured in Seconds
        /// </summary>
        [DataMember]
        [ORMField]
        public int TimeTakenInSeconds
        {
            // Replaced on save whenever EndDateTime is set. Otherwise it is stored as given.
            get;
            set;
        }

        /// <summary>
        /// If flow, form, rule, the email address of the owner of the flow, layouy, rule
        /// </summary>
        [DataMember]
        [ORMField]
        public string EmailAddress
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the item in the database that was run if one was run. If only a down level item, then the section and sub section will have the value.
        /// </summary>
        [DataMember]
        [ORMField]
        public string PlatformEntityTypeName
        {
            get;
            set;
        }

        /// <summary>
        /// The id of the item in the database that was run if one was run. If only a down level item, then the section and sub section will have the value.
        /// </summary>
        [DataMember]
        [ORMField]
        public string PlatformEntityId
        {
            get;
            set;
        }

        /// <summary>
        /// Ties flow executions to sub-executions or sub-flow executions. Subflow stats are tied together based on the the 
        /// flow execution's alternate id
        /// </summary>
        [DataMember]
        [ORMField]
        public string FlowTrackingId
        {
            get;
            set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ClientStatistic()
        {

        }

        #endregion

        #region ORM

        /// <summary>
        /// Runs before the record is written. When EndDateTime is null, the duration is left as the
        /// caller set it.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            if (EndDateTime != null)
            {
                // The cast drops the fraction rather than rounding. For example, 10:00:00 to
                // 10:01:30.9 gives 90. An end before the start gives a negative number.
                TimeTakenInSeconds = (int)EndDateTime.Value.Subtract(DateTime).TotalSeconds;
            }
        }

        #endregion
    }
}
