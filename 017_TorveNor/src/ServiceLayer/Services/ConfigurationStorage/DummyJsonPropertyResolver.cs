/*
 * Narrows Json.NET serialization to the members that carry DataMemberAttribute, so any member
 * without it is neither written nor read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public class DummyJsonPropertyResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> props = base.GetSerializableMembers(objectType);
            // keep only members marked with DataMember()
            var filteredMembers = new List<MemberInfo>(props);
            foreach (var prop in props)
                if (prop.GetCustomAttribute<DataMemberAttribute>() == null)
                    filteredMembers.Remove(prop);
            return filteredMembers;
        }
    }
}
