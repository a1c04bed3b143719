/*
 * Pairs a field name with a value held as text: the two-argument constructor stores the value's
 * ToString result, or null when the value is null.
 */
using System.Runtime.Serialization;

namespace Decisions.HubSpot.DataTypes
{
    [DataContract]
    public class HubSpotCustomField
    {

        public HubSpotCustomField()
        {
        }

        public HubSpotCustomField(string fieldName, object fieldValue) 
        {
            this.FieldName = fieldName;
            this.Value = fieldValue != null ? fieldValue.ToString() : null;
        }

        [DataMember]
        public string FieldName { get; set; }
        [DataMember]
        public string Value { get; set; }

    }
}
