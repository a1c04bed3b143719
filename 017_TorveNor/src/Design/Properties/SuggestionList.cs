/*
 * Stores a suggestion list as an entity keyed by its name. Its values and the names of the
 * properties it serves are each kept as a string array through a converter. The getters turn a
 * null array into an empty one, so callers never get null. AddPropertyName builds a new array
 * instead of changing the old one.
 */
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// A named list of values that editors suggest for the properties hooked to it, kept by list
    /// name.
    /// </summary>
    [DataContract]
    [ORMEntity]
    [Writable]
    public class SuggestionList : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private string listName;

        [WritableValue]
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] values;

        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] propertyNames;

        [DataMember]
        [PropertyClassification(0, "List Name", "Suggestion List")]
        [ReadonlyEditor]
        public string ListName
        {
            get { return listName; }
            set { listName = value; }
        }

        [DataMember]
        [PropertyClassification(1, "Suggestions", "Suggestion List")]
        public string[] Values
        {
            get { return values ?? new string[0]; }
            set { values = value; }
        }

        /// <summary>
        /// The properties whose editors suggest the values.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string[] PropertyNames
        {
            get { return propertyNames ?? new string[0]; }
            set { propertyNames = value; }
        }

        public void AddPropertyName(string propertyName)
        {
            // Null, empty and already listed names are ignored, compared case-sensitively; ["A"]
            // plus "B" gives ["A", "B"], and adding "A" again changes nothing.
            if (!string.IsNullOrEmpty(propertyName) && !PropertyNames.Contains(propertyName))
                propertyNames = PropertyNames.Concat(new[] { propertyName }).ToArray();
        }
    }
}
