using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// A .NET type registered for use in the designers, keyed by its full name.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class NativeDataType : AbstractDataType
    {
        [WritableValue]
        [ORMField]
        private bool inClientDll;

        /// <summary>
        /// True when the type is also implemented in the client assemblies, so it can be sent to
        /// the client as a known type.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public bool InClientDll
        {
            get { return inClientDll; }
            set { inClientDll = value; }
        }

        /// <summary>
        /// Clears InClientDll on the registered types that come from the assembly file
        /// assemblyFileName, after that file changed.
        /// </summary>
        public static void ResetClientAssemblyFlag(string assemblyFileName)
        {
            foreach (NativeDataType nativeType in EntityCache<NativeDataType>.GetCache().AllEntities)
            {
                if (!nativeType.InClientDll)
                    continue;
                Type type = TypeUtilities.FindTypeByFullName(nativeType.DataTypeFullName, true);
                if (type == null || string.IsNullOrEmpty(type.Assembly.Location))
                    continue;
                if (string.Equals(Path.GetFileName(type.Assembly.Location), assemblyFileName, StringComparison.OrdinalIgnoreCase))
                {
                    nativeType.InClientDll = false;
                    nativeType.Store();
                }
            }
        }
    }
}
