/*
 * Supplies new Family and PersonT instances; Family holds people in three collection shapes
 * (interface list, array, List subclass), each marked for data contract serialization.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow;
using System.Collections;
using System.Runtime.Serialization;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    [AutoRegisterMethodsOnClass(true, new string[] { "UnitTests", "DataTypeTest" })]
    public class FamilyStep
    {

        public Family GetFamily()
        {
            // No properties are set, so all three collections start null.
            return new Family();
        }

        public PersonT GetPerson()
        {
            return new PersonT();
        }

    }

    [DataContract]
    public class Family
    {
        [DataMember]
        public IList<PersonT> People { get; set; }

        [DataMember]
        public PersonT[] OtherPeople { get; set; }

        [DataMember]
        public People StillMorePeople { get; set; }
    }
    [DataContract]
    public class PersonT
    {
    }

    /// <summary>
    /// Adds no members of its own.
    /// </summary>
    public class People : List<PersonT>
    {
    }
}
