/*
 * Holds a HubSpot timeline event type, built either from a dictionary parsed from JSON or from a
 * data row. GetAllEventTypes deserializes the event-types response and passes each element's
 * dictionary to the dictionary constructor, which fills five plain string properties. The row
 * constructor only hands the row to the base class.
 */
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Decisions.HubSpot.DataTypes
{
    [DataContract]
    public class EventType: HubSpotDataType
    {
        public static string[] DefaultProperties = new string[] { "email" };
        static string[] ReadOnlyProperties = new string[] { "id", "name", "headerTemplate", "detailTemplate", "objectType" };

        /// <summary>
        /// Creates one of these class from a data row
        /// </summary>
        /// <param name="eachRecord"></param>
        ///Example JSON:
        /// {
        /// "id": "123",
        ///"name": "onProjectCreated",
        ///"headerTemplate": "Created with {{price}} sq ft",
        ///"detailTemplate": "{{recipeName}} created with amount {{amount}} tbsp.",
        ///"objectType": "deal"
        ///}
        public EventType(Dictionary<string, object> jsonData) 
        {
            // The indexer throws KeyNotFoundException if any of the five keys is absent, and "as
            // string" yields null for a value that is not a string, such as a numeric id.
            this.ID = jsonData["id"] as string;
            this.Name = jsonData["name"] as string;
            this.HeaderTemplate = jsonData["headerTemplate"] as string;
            this.DetailTemplate = jsonData["detailTemplate"] as string;
            this.ObjectType = jsonData["objectType"] as string;
        }
        public EventType(DynamicDataRow eachRecord) : base(eachRecord)
        {
        }
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string HeaderTemplate { get; set; }

        [DataMember]
        public string DetailTemplate { get; set; }

        [DataMember]
        public string ObjectType { get; set;}
        protected override string[] GetReadOnlyProperties()
        {
            return ReadOnlyProperties;
        }

        public override void SetProperty(string propertyName, object value)
        {
            // The switch has only a default branch, so none of the five properties is mirrored
            // from the store.
            base.SetProperty(propertyName, value);
            switch (propertyName)
            {
                default:
                    break;
            }
        }

        public override string GetJson()
        {
            return string.Empty;
        }
    }
}
