/*
 * Data-contract result of a date parse. IsValidInput tells whether Value holds a parsed date; when
 * it is false, Value keeps its default. IsParsedExactly is set in both cases.
 */
using System;
using System.Runtime.Serialization;


namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Result of parsing a date
    /// </summary>
    [DataContract]
    public class ParseDateTimeResult
    {
        [DataMember]
        public bool IsValidInput
        {
            get;
            set;
        }

        [DataMember]
        public DateTime Value
        {
            get;
            set;
        }

        [DataMember]
        public bool IsParsedExactly
        {
            get;
            set;
        }
    }
}
