/*
 * On initialization, walks every cached NativeDataType and deletes each one whose stored full type
 * name no longer resolves to a type. A TypeLoadException from the lookup is treated the same as a
 * null result.
 */
using System;
using TorveNor.Design.DataStructure;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities
{
    public class CleanNativeTypeTable : IInitializable
    {
        public void Initialize()
        {
            EntityCache<NativeDataType> cache = EntityCache<NativeDataType>.GetCache();
            foreach (NativeDataType nativeType in cache.AllEntities)
            {
                Type wantedType = null;
                try
                {
                   wantedType = TypeUtilities.FindTypeByFullName(nativeType.DataTypeFullName, true);                   
                }
                catch(TypeLoadException)
                {
                    //no-op
                }
                // Reached both when the lookup returned null and when it threw, since wantedType
                // then stays null.
                if (wantedType == null)
                {
                    nativeType.Delete();
                }
            }
        }
    }
}
