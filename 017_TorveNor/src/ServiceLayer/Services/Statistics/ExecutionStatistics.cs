/*
 * Persists and serializes one execution record: its category and subcategory, five free string
 * parameters, outcome name, execution time, result, execution date and time, executing user, and a
 * reference to the executed item by ID, name and ExecutionStatisticType. Each private ORM field
 * backs exactly one DataMember property, so the stored columns and the serialized members carry
 * the same values. The entity is not cached, and its ORM attribute names no table.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    [DataContract]
    [ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
    public class ExecutionStatistics : BaseORMEntity
    {
        /// <summary>
        /// Primary key; nothing in this class assigns it, so it holds whatever the caller or the
        /// ORM sets.
        /// </summary>
        [ORMPrimaryKeyField]
        private string id;
        [ORMField]
        private string category;
        [ORMField]
        private string subCategory;
        /// <summary>
        /// Parameter1 to Parameter5 are plain string slots; this class gives them no meaning or
        /// format.
        /// </summary>
        [ORMField]
        private string parameter1;
        [ORMField]
        private string parameter2;
        [ORMField]
        private string parameter3;
        [ORMField]
        private string parameter4;
        [ORMField]
        private string parameter5;
        [ORMField]
        private string outcomeName;
        /// <summary>
        /// Stored as a whole number; this class fixes no unit for it.
        /// </summary>
        [ORMField]
        private int executionTime;
        [ORMField]
        private string referenceId;
        [ORMField]
        private string referenceName;
        /// <summary>
        /// If never set, it holds the enum's zero value.
        /// </summary>
        [ORMField]
        private ExecutionStatisticType referenceType;
        [ORMField]
        private string result;
        /// <summary>
        /// Has no initializer, so a record whose time is never set keeps DateTime.MinValue, unlike
        /// ClientStatisticSummary, which stamps its creation time.
        /// </summary>
        [ORMField]
        private DateTime executionDateTime;
        [ORMField]
        private string executedByUser;



        [DataMember] 
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [DataMember]
        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        [DataMember]
        public string SubCategory
        {
            get { return subCategory; }
            set { subCategory = value; }
        }

        [DataMember]
        public string Parameter1
        {
            get { return parameter1; }
            set { parameter1 = value; }
        }

        [DataMember]
        public string Parameter2
        {
            get { return parameter2; }
            set { parameter2 = value; }
        }

        [DataMember]
        public string Parameter3
        {
            get { return parameter3; }
            set { parameter3 = value; }
        }

        [DataMember]
        public string Parameter4
        {
            get { return parameter4; }
            set { parameter4 = value; }
        }

        [DataMember]
        public string Parameter5
        {
            get { return parameter5; }
            set { parameter5 = value; }
        }

        [DataMember]
        public string OutcomeName
        {
            get { return outcomeName; }
            set { outcomeName = value; }
        }

        [DataMember]
        public int ExecutionTime
        {
            get { return executionTime; }
            set { executionTime = value; }
        }

        [DataMember]
        public string ReferenceId
        {
            get { return referenceId; }
            set { referenceId = value; }
        }

        [DataMember]
        public string ReferenceName
        {
            get { return referenceName; }
            set { referenceName = value; }
        }

        [DataMember]
        public ExecutionStatisticType ReferenceType
        {
            get { return referenceType; }
            set { referenceType = value; }
        }

        [DataMember]
        public string Result
        {
            get { return result; }
            set { result = value; }
        }

        [DataMember]
        public DateTime ExecutionDateTime
        {
            get { return executionDateTime; }
            set { executionDateTime = value; }
        }

        [DataMember]
        public string ExecutedByUser
        {
            get { return executedByUser; }
            set { executedByUser = value; }
        }


        /// <summary>
        /// Sets nothing; every value arrives through the properties.
        /// </summary>
        public ExecutionStatistics() { }
    }
}
