/*
 * Reports whether a full type name resolves, through TypeUtilities, to a simple type. A name that
 * cannot be resolved yields false.
 */
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.OpenAPI
{
    public static class TypeUtil
    {
        public static bool IsSimpleType(string typeName)
        {
            var t = TypeUtilities.FindTypeByFullName(typeName, true);
            if (t != null && t.IsSimpleType())
            {
                return true;
            }

            return false;
        }
    }
}
