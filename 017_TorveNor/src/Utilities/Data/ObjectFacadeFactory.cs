/*
 * Builds IObjectFacade instances that list the properties of a DecisionsType or a CLR Type, and
 * returns those properties in display order. A DecisionsType is resolved to a CLR type, either
 * directly from a QuameVex or by looking up a data structure definition, and each facade is a
 * ReflectionObjectFacade over that type. The Type overload of GetObjectProperties wraps the type
 * in a QuameVex and takes the same path.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Utilities.Data
{
    public static class ObjectFacadeFactory
    {
        public static IObjectFacade GetFacade(DecisionsType type)
        {
            // Handle native types
            if (type is QuameVex)
            {
                // A QuameVex with no native type falls through to the final null.
                Type nativeType = ((QuameVex)type).ToNativeType();
                if (nativeType != null)
                {
                    return GetFacade(nativeType);
                }
            }

            else if(type is DecisionsDefinedType)
            {
                // Defined types are looked up by DefinitionId through the data structure service
                // in the current user's context.
                var dataStructure = DataStructureService.Instance.GetDataStructureByName(
                                        UserContextHolder.GetCurrent(),
                                        ((DecisionsDefinedType)type).DefinitionId);
                if (dataStructure is DefinedDataStructure)
                {
                    if (((DefinedDataStructure)dataStructure).HasRealType)
                    {
                        // Attempt to retrieve the real, reflected type and build the facade from it.
                        Type dataStructureInstance = TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName, true);
                        // A data structure whose HasRealType is false, or whose type name cannot
                        // be found, yields no facade.
                        if (dataStructureInstance != null)
                        {
                            return GetFacade(dataStructureInstance);
                        }
                    }
                }
                else if(dataStructure is NativeDataType)
                {
                    // Native data types are resolved by full type name in the same way as defined
                    // types with a real type.
                    Type nativeType = TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName, true);
                    if (nativeType != null)
                    {
                        return GetFacade(nativeType);
                    }
                }
            }

            // Callers must handle null: it means the type could not be resolved to a CLR type.
            return null;
        }

        public static IObjectFacade GetFacade(Type type)
        {
            // Unlike the DecisionsType overload, which returns null for unresolvable input, this
            // one throws on null.
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            return new ReflectionObjectFacade(type);
        }


        public static ObjectPropertyInfo[] GetObjectProperties(Type type, bool sort = true, bool respectCutOff = true)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Routes through the DecisionsType overload: the QuameVex is converted back with
            // ToNativeType and then given a reflection facade.
            return GetObjectProperties(new QuameVex(type), sort, respectCutOff);
        }

        public static ObjectPropertyInfo[] GetObjectProperties(DecisionsType type, bool sort = true, bool respectCutOff = true)
        {
            System.Collections.Generic.List<ObjectPropertyInfo> propertyList = new System.Collections.Generic.List<ObjectPropertyInfo>();
            IObjectFacade objectFacade = ObjectFacadeFactory.GetFacade(type);
            if (objectFacade != null)
            {
                // An unresolvable type or a null property array gives an empty result rather than
                // null.
                propertyList.AddRange(objectFacade.GetProperties(respectCutOff) ?? new ObjectPropertyInfo[0]);
            }

            if (sort)
            {
                propertyList.Sort(new ObjectPropertyInfoComparer());
                // After sorting, SortIndex is overwritten in place with multiples of ten; e.g.
                // three properties end with 0, 10 and 20.
                for (int i = 0; i < propertyList.Count; i++)
                {
                    propertyList[i].SortIndex = i * 10;
                }
            }

            return propertyList.ToArray();
        }
    }
}
