/*
 * Builds the set of runtime types that DataPair values may hold, for use as data contract known
 * types. Types come from the cached native data type entities, kept only if flagged for the client
 * DLL, registered through RegisterType, or defined in the service layer or core library assembly,
 * plus the public IPlatformEvent types TypeUtilities finds. RegisterType fills the list this
 * filter consults, so a type must be registered before the set is built to count.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using TorveNor.Utilities.AOP;

namespace TorveNor.ServiceLayer.Services.ContextData
{
    public static class DataPairKnownTypes
    {
        public static bool DisableDynamicKnownTypes = false;
        public static bool FailOnFetchingKnownTypesError = true;

        static Log log = new Log("Service Layer");

        public static IEnumerable<Type> GetDataPairKnownTypes()
        {
            log.Debug("building query to fetch all registered datatypes");
            List<Type> types = new List<Type>();
            foreach (Design.DataStructure.NativeDataType nativeType in Data.ORMapper.EntityCache<Design.DataStructure.NativeDataType>.GetCache().AllEntities)
            {
                Type theType = TypeUtilities.FindTypeByFullName(nativeType.DataTypeFullName, true);
                if (theType == null)
                    log.Debug("type " + nativeType.DataTypeFullName + " was not found");
                else if (nativeType.InClientDll || InterfaceTypes.Contains(theType) || theType.Assembly == typeof(TorveNor.ServiceLayer.Settings).Assembly || theType.Assembly == typeof(string).Assembly)
                    types.Add(theType);
            }
            foreach (Type theType in TypeUtilities.FindAllPublicTypes(typeof(TorveNor.ServiceLayer.Services.ClientEvents.IPlatformEvent), true, false))
            {
                types.Add(theType);
            }
            HashSet<Type> ret = new HashSet<Type>();
            log.Debug("creating knowntypes list");
            foreach (Type type in types)
            {
                // Void is skipped and each kept type also brings its zero-length array type, so
                // both T and T[] are known; the HashSet drops duplicates.
                if(!type.FullName.EndsWith(".Void") && !ret.Contains(type))
                {
                    ret.Add(type);
                    ret.Add(Array.CreateInstance(type, 0).GetType());
                }
            }
            return ret;
        }

        public static List<Type> InterfaceTypes = new List<Type>();

        public static void RegisterType(Type theType)
        {

            if (theType == null)
                return;
            // Returning on a repeat stops the element-type recursion from redoing work.
            if (!InterfaceTypes.Contains(theType))
                InterfaceTypes.Add(theType);
            else
                return;
            if (theType.IsArray)
                RegisterType(theType.GetElementType());
            try
            {
                TypeUtilities.RegisterNativeType(theType.GetInnerType(), true, false);
            }
            catch
            {
                // A failed native registration is only logged; the type stays in InterfaceTypes.
                log.Warn("could not register type {0}", theType.GetInnerType().FullName);
            }
        }
    }
}
