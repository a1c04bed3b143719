/*
 * Resolves serialized type names by full type name alone, ignoring the assembly name, and consults
 * the optional chained binder only when that lookup yields null; without one, a failed lookup
 * returns null.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Utilities
{
    public class TorveNorTranslationBinder : SerializationBinder
    {
        private SerializationBinder chainedBinder;

        public TorveNorTranslationBinder()
        {
        }

        public TorveNorTranslationBinder(SerializationBinder chainedBinder)
        {
            this.chainedBinder = chainedBinder;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type foundType = TypeUtilities.FindTypeByFullName(typeName, true);
            if (foundType == null && chainedBinder != null)
                return chainedBinder.BindToType(assemblyName, typeName);
            return foundType;
        }
    }
}
