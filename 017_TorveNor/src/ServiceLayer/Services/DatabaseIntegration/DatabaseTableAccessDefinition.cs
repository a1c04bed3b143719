using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    /// <summary>
    /// A named access pattern of a table or view: the fields whose values select the rows.
    /// </summary>
    [Writable]
    [DataContract]
    public class DatabaseTableAccessDefinition
    {
        [WritableValue]
        private string name;

        [WritableValue]
        private string[] fieldNames;

        [DataMember]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        [DataMember]
        public string[] FieldNames
        {
            get { return this.fieldNames; }
            set { this.fieldNames = value; }
        }
    }
}
