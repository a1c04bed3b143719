/*
 * Makes sure a reflected service type is registered as a data type. CheckTypeIsRegistered applies
 * GetInnerType, strips any by-ref wrapper and registers only when neither DataStructureService nor
 * FlowTypeConverterFactory knows the type. RegisterDataType skips null, void and types that
 * already exist, then registers the type as native.
 */
using System;
using TorveNor.Utilities;
namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	internal class ServiceTypeRegistrator
	{
		internal static void CheckTypeIsRegistered(Type type)
		{
            if (type == typeof(void))
                return;
            Type innerType = type.GetInnerType();
            if (innerType.IsByRef)
                innerType = innerType.GetElementType();
            if (TorveNor.Design.DataStructure.DataStructureService.Instance.GetDecisionsTypeByFullName(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), innerType.FullName) == null && TorveNor.Design.Flow.TypeConverters.FlowTypeConverterFactory.Instance.GetObject(innerType) == null)
                RegisterDataType(innerType);
        }

        public ServiceTypeRegistrator()
        {
        }

        internal static void RegisterDataType(Type type, string folderId)
        {
            RegisterDataType(type);
        }

        internal static void RegisterDataType(Type type)
        {
            // Void is checked by full name here and by type in CheckTypeIsRegistered; either way
            // nothing is registered.
            if (type == null || type.FullName == "System.Void")
                return;
            type = type.GetInnerType();
            
            if (TorveNor.Design.DataStructure.DataStructureService.Instance.Exists(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), type.FullName))
                return;
            TorveNor.Utilities.TypeUtilities.RegisterNativeType(type.FullName, false);                
        }

	}
}
