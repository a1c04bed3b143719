/*
 * Data contracts describing a service and its methods. Each method repeats the service names and
 * carries its parameters and a return TypeDescription. Each parameter holds a TypeDescription, a
 * name and an explicit Order. MethodType separately describes a type by name, full name and
 * whether it is complex.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [DataContract]
    public class WelnoNoInfo
    {
        [DataMember]
        public string ServiceName { get; set; }
        [DataMember]
        public string ServiceFullName { get; set; }
        [DataMember]
        public ServiceMethodInfo[] Methods { get; set; }
    }
	[DataContract]
	public class ServiceMethodInfo
	{
        [DataMember]
        public string ServiceName{ get; set; }
        [DataMember]
        public string ServiceFullName{ get; set; } 
        [DataMember]
        public string MethodName{ get; set; }
        [DataMember]
        public MethodParameter[] MethodParameters{ get; set; }
        [DataMember]
        public TypeDescription ReturnType
        {
            get;
            set;
        }

    }

	[DataContract]
	public class MethodParameter
	{
		[DataMember]
		public TypeDescription TypeInfo { get; set; }
        /// <summary>
        /// The parameter's position is kept explicitly in Order rather than left to its index in
        /// the array.
        /// </summary>
        [DataMember]
        public int Order { get; set; }
		[DataMember]
		public string Name { get; set; }
	}

	[DataContract]
	public class MethodType
	{
		[DataMember]
		public string TypeName { get; set; }
		[DataMember]
		public bool IsComplex { get; set; }
		[DataMember]
		public string FullTypeName { get; set; }
	}
}
