using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
    /// <summary>
    /// One condition of a fetch step: the entity field, how it is compared, and the name of the
    /// step input that holds the value to compare with.
    /// </summary>
    [Writable]
    [DataContract]
    public class QueryParameters
    {
        [WritableValue]
        private string fieldName;

        [WritableValue]
        private QueryMatchType matchCriteria = QueryMatchType.Equals;

        [WritableValue]
        private string alias;

        [DataMember]
        [PropertyClassification(0, "Field Name", "Condition")]
        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        [DataMember]
        [PropertyClassification(1, "Match Criteria", "Condition")]
        public QueryMatchType MatchCriteria
        {
            get { return matchCriteria; }
            set { matchCriteria = value; }
        }

        /// <summary>
        /// The input name the value comes in under.
        /// </summary>
        [DataMember]
        [PropertyClassification(2, "Input Name", "Condition")]
        public string Alias
        {
            get { return alias; }
            set { alias = value; }
        }
    }
}
