/*
 * Serializable holder for one query criterion: a field name, the value to compare against, and the
 * QueryMatchType that says how the comparison is done. The parameterless constructor and settable
 * properties let it be filled in property by property.
 */
using System;

namespace TorveNor.Data.ORMapper
{
    [Serializable]
    public class QueryAttributes
    {
        private QueryMatchType queryMatchType;
        private string name;
        private object value;

        public QueryAttributes() { }

        public QueryAttributes(string name, object value, QueryMatchType queryMatchType) 
        {
            this.name = name;
            this.value = value;
            this.queryMatchType = queryMatchType;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }
        public QueryMatchType QueryMatchType
        {
            get { return queryMatchType; }
            set { queryMatchType = value; }
        }
    }
}
