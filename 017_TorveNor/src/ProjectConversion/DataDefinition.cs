using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion
{
    /// <summary>
    /// A named, typed piece of data that is a rule, flow or step input or outcome value.
    /// </summary>
    [DataContract]
    public class DataDefinition
    {
        public DataDefinition() { }

        public DataDefinition(string name, string fullTypeName)
        {
            this.Name = name;
            this.FullTypeName = fullTypeName;
        }

        /// <summary>
        /// The name/variable name of the data - required
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// The name of the data type - required
        /// </summary>
        [DataMember]
        public string FullTypeName { get; set; }
        /// <summary>
        /// If this data is allowed to be 'null'
        /// </summary>
        [DataMember]
        public bool CanBeNull { get; set; }
        /// <summary>
        /// If this is a list of the data type, or just a single instance
        /// </summary>
        [DataMember]
        public bool IsList { get; set; }

        /// <summary>
        /// Here to help with comparing models
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            DataDefinition otherObject = obj as DataDefinition;
            if (otherObject == null)
            {
                return false;
            }

            // All four fields must match; name and type compare by ordinal, case-sensitive string
            // equality.
            return string.Equals(this.Name, otherObject.Name)
                && string.Equals(this.FullTypeName, otherObject.FullTypeName)
                && object.Equals(this.CanBeNull, otherObject.CanBeNull)
                && object.Equals(this.IsList, otherObject.IsList);
        }

        /// <summary>
        /// Here for C# whining
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Hashes by reference, so two equal definitions can hash differently; hashed
            // collections will not treat them as the same key.
            return base.GetHashCode();
        }
    }
}
