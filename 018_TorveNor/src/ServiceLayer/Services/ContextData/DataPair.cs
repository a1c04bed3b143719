/*
 * Carries a named value of any runtime type; KnownType sends the data contract serializer to
 * GetKnownTypes, which returns the types registered under DataPair's full name.
 */
using System;
using System.Runtime.Serialization;


namespace TorveNor.ServiceLayer.Services.ContextData
{
    [DataContract]
    [KnownType("GetKnownTypes")]
    public class DataPair
    {
        [DataMember]
        public string Name { set; get; }
        [DataMember]
        public Object OutputValue { set; get; }

        public static Type[] GetKnownTypes()
        {
            return SL.DynamicKnownTypes.GetInstance().GetKnownTypes(typeof(DataPair).FullName);
        }
    }
}
