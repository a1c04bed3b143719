/*
 * Holds a serializable name and id pair that refers to another design element. There is one empty
 * subclass per element kind, so the kind is carried by the type. Name and Id are data contract
 * members and are also marked for the configuration writer.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.Data.DataTypes
{
    [DataContract]
    [Writable]
    public abstract class AbstractElementReference
    {
        private string name;
        private string id;

        public AbstractElementReference(string name, string id)
        {
            this.name = name;
            this.id = id;
        }

        public AbstractElementReference() { }

        [DataMember]
        [WritableValue]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [DataMember]
        [WritableValue]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public override string ToString()
        {
            // A reference with a null name is shown as "Not Specified"; an empty name is returned
            // unchanged.
            return name == null ? "Not Specified" : name;
        }
    }

    /// <summary>
    /// Each subclass adds no state and has only the parameterless constructor; it only gives the
    /// reference its kind.
    /// </summary>
    [DataContract]
    public class FlowReference : AbstractElementReference
    {
        public FlowReference() { }
    }

    [DataContract]
    public class RuleReference : AbstractElementReference
    {
        public RuleReference() { }
    }

    [DataContract]
    public class FormReference : AbstractElementReference
    {
        public FormReference() { }
    }

      [DataContract]
      public class TruthTableReference : AbstractElementReference 
      {
          public TruthTableReference() { }
      }

      [DataContract]
      public class ReportReference : AbstractElementReference
      {
          public ReportReference() { }
      }
}
