/*
 * ORM entity whose private id field is its primary key, with two serialized data members.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design
{
    [DataContract]
    public class NewType : BaseORMEntity
    {
        [DataMember]
        public string FieldValue;

        [ORMPrimaryKeyField]
        string id;

        [DataMember]
        public string PropValue { get; set; }
    }

}
