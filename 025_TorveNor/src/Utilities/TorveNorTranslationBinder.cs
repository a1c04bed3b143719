///<summary>
/// This is a serialization binder that will allow us to bind older types to new types that have been renamed.
///</summary>
using System;
using System.Runtime.Serialization;

namespace TorveNor.Utilities {
    /// <summary>
    /// This is a serialization binder that will allow us to bind past types that have been renamed.
    /// </summary>
    public class TorveNorTranslationBinder : SerializationBinder
    {
        private SerializationBinder chainedBinder = null;
        public TorveNorTranslationBinder() { }

        public TorveNorTranslationBinder(SerializationBinder chainedBinder)
        {
            this.chainedBinder = chainedBinder;
        }

        /// <summary>
        /// When deserializing an object or type, this method 
        /// will be called to attempt to find the type in the framework
        /// for the current assembly.  If the type cannot be loaded,
        /// and an chained binder is provided, then the chained binder is asked for it.
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Only typeName is used for the lookup; assemblyName is ignored here. A null typeName
            // throws ArgumentNullException.
            Type t = TypeUtilities.FindTypeByFullName(typeName);
            // The chained binder is consulted only when the lookup returns null, not when it
            // throws.
            if (t == null && chainedBinder != null)
                return chainedBinder.BindToType(assemblyName, typeName);
            return t;
        }
        
    }
}
