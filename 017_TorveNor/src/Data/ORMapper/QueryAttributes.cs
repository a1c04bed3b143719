using System;
using System.Xml.Serialization;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// The generic unit of a query for the orm.  These are intended to be used in conjunction with the querymatchtype and the name of
    /// the field you wish to query on.
    /// </summary>
    [Serializable]
    public class QueryAttributes
    {
        private QueryMatchType queryMatchType;
        private string name;
        private object value;

        /// <summary>
        /// cast with no values to set
        /// </summary>
        public QueryAttributes()
        {

        }

        /// <summary>
        /// creates a QueryMatch with a certin query match type
        /// </summary>
        public QueryAttributes(string name, object value, QueryMatchType queryMatchType)
        {
            this.name = name;
            this.value = value;
            this.queryMatchType = queryMatchType;
        }


        /// <summary>
        /// The field that you wish to query on.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        /// <summary>
        /// the value you wish to query with.
        /// </summary>
        public object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// The query mode to be used in the comparison
        /// </summary>
        public QueryMatchType QueryMatchType
        {
            get { return queryMatchType; }
            set { queryMatchType = value; }
        }


    }
}
