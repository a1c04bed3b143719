/*
 * Represents a reference to an element by name and id, with one subclass per element kind. The
 * subclasses add no members, so only their type tells the kinds apart. Both fields are serialized
 * data members and are marked writable.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.Data.DataTypes
{
    [Writable]
    [DataContract]
    public abstract class AbstractElementReference  
    {

        /// <summary>
        /// Both values are stored as given, null included.
        /// </summary>
        public AbstractElementReference(String name, String id)
        {
            this.name = name; this.id = id;
        }

        public AbstractElementReference()
        {

        }



        private String name;
        [DataMember, WritableValue]
        public String Name { get { return name; } set { name = value; } }


        private String id;
        [DataMember, WritableValue]
        public String Id { get { return id; } set { id = value; } }

        public override string ToString()
        {
            // Only a null name gives "Not Specified"; an empty name is returned as the empty
            // string.
            return null == name ? "Not Specified" : name;
        }
        
    }

    [DataContract]
    public class FlowReference : AbstractElementReference
    {
        public FlowReference()
        {

        }


    }

    [DataContract]
    public class RuleReference : AbstractElementReference
    {
        public RuleReference()
        {

        }
    }

    [DataContract]
    public class FormReference : AbstractElementReference
    {
        public FormReference()
        {

        }
    }

    [DataContract]
    public class TruthTableReference : AbstractElementReference
    {
        public TruthTableReference()
        {

        }
    }

    [DataContract]
    public class ReportReference : AbstractElementReference
    {
        public ReportReference()
        {

        }
    }
}
