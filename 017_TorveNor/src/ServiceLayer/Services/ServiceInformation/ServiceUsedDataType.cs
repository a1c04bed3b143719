/*
 * Describes a .NET type for data contracts by its name, its namespace and one DataDescription per
 * public instance property, all read by reflection in the Type constructor.
 */
using TorveNor.Design.Flow.Mapping;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ServiceInformation
{
    [DataContract]
    public class ServiceUsedDataType
    {
        public ServiceUsedDataType()
        {

        }
        /// <summary>
        /// Each property becomes a DataDescription built from its type wrapped in QuameVex and cast
        /// to DecisionsType, its name and whether it is an array; static and non-public properties
        /// are left out.
        /// </summary>
        public ServiceUsedDataType(Type type)
        {
            this.Name = type.Name;
            this.Namespace = type.Namespace;

            this.Properties = (from property in type.GetProperties(BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance)
                               select new DataDescription((DecisionsType) new QuameVex(property.PropertyType), property.Name, property.PropertyType.IsArray, false, false)).ToArray();
        }

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Namespace { get; set; }

        /// <summary>
        /// Joins the two parts with a dot: Namespace "A.B" and Name "C" give "A.B.C", and a null
        /// Namespace yields ".C".
        /// </summary>
        public string GetFullName()
        {
            return string.Format("{0}.{1}", this.Namespace, this.Name);
        }

        [DataMember]
        public DataDescription[] Properties { get; set; }

    }
}
