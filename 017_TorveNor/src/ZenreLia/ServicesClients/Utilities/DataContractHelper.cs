using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace ZenreLia.ServicesClients.Utilities
{
    /// <summary>
    /// Provides helper methods to use with the data contract model.
    /// </summary>
    public class DataContractHelper
    {
        /// <summary>
        /// Parses type to find whether it has data contract attribute
        /// </summary>
        /// <param name="type">The type to check.</param>
        /// <returns>True if type has DataContractAttribute; False otherwise</returns>
        public static bool HasDataContractAttribute(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            return type.GetCustomAttributes(typeof(DataContractAttribute), false).Length > 0;
        }

        /// <summary>
        /// Parses type for known types.
        /// </summary>
        /// <param name="type">The type name.</param>
        /// <returns>An array of <see cref="Type"/> classes that can be used for a KnownTypes</returns>
        public static Type[] ParseKnownTypes(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            // The set doubles as the visited list, so each type is walked once and cyclic
            // references between data contracts end the recursion.
            HashSet<Type> result = new HashSet<Type>();
            ParseKnownTypes(type, result);
            // Order of the returned array follows HashSet enumeration and is not a dependency
            // order.
            return result.ToArray<Type>();
        }

        /// <summary>
        /// Parses a data contract object for the known types.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="result"></param>
        private static void ParseKnownTypes(Type type, HashSet<Type> result)
        {
            //generic types not allowed
            if (type.IsGenericType)
            {
                // Generic types are dropped entirely, so their type arguments are not walked
                // either.
                return;
            }

            //fetch object type / add found type
            result.Add(type);

            // Enums are added but have no members or known types worth walking.
            if (type.IsEnum)
            {
                return;
            }

            //fetch know types
            KnownTypeAttribute[] knownTypes = (KnownTypeAttribute[])type.GetCustomAttributes(typeof(KnownTypeAttribute), false);

            //if known types attribute is defined take these types
            if (knownTypes.Length > 0)
            {
                //take types from known type attribute
                if (knownTypes.Length == 1 && !String.IsNullOrEmpty(knownTypes[0].MethodName))
                {
                    //take knwon types from methodname
                    MethodInfo mi = type.GetMethod(knownTypes[0].MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    if (mi != null && mi.IsStatic)
                    {
                        // The method is invoked with no arguments; a method needing parameters
                        // makes Invoke throw, and that exception is not caught here.
                        object o = mi.Invoke(null, new object[0]);
                        if (o != null && o is IEnumerable<Type>)
                        {
                            foreach (Type kt in ((IEnumerable<Type>)o))
                            {
                                // Array element types are unwrapped one level only, so a jagged
                                // array still yields an array type that the check below skips.
                                Type t = kt.IsArray ? kt.GetElementType() : kt;
                                //do not try to reflect types that reference objects in the list.
                                if (!t.IsArray && t != typeof(object) && !result.Contains(t))
                                {
                                    ParseKnownTypes(t, result);
                                }
                            }
                        }
                    }
                }
                else
                {
                    //take knwon types from known type type
                    foreach (KnownTypeAttribute kta in knownTypes)
                    {
                        if (kta.Type != null)
                        {
                            Type kt = kta.Type.IsArray ? kta.Type.GetElementType() : kta.Type;
                            //do not try to reflect types that reference objects in the list.
                            if (kt != typeof(object) && !result.Contains(kt))
                            {
                                ParseKnownTypes(kt, result);
                            }
                        }
                    }
                }
            }

            // The base type is walked only when it carries its own DataContract attribute; a plain
            // base class contributes nothing.
            if (type.BaseType != null && type.BaseType != typeof(object) && type.BaseType.GetCustomAttributes(typeof(DataContractAttribute), false).Length > 0
                && !result.Contains(type.BaseType))
            {
                ParseKnownTypes(type.BaseType, result);
            }

            //fetch all datamembers represented by a property
            PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.SetProperty);
            foreach (PropertyInfo prop in properties)
            {
                //only process properties that are represented by a datamemberattribute
                if (prop.GetCustomAttributes(typeof(DataMemberAttribute), false).Length > 0)
                {
                    //do not try to reflect properties of object type
                    if (prop.PropertyType != typeof(object))
                    {
                        // A property of type object[] is unwrapped to object and still added to
                        // the set, because the object check runs before unwrapping.
                        Type t = prop.PropertyType.IsArray ? prop.PropertyType.GetElementType() : prop.PropertyType;
                        if (!result.Contains(t))
                        {
                            ParseKnownTypes(t, result);
                        }
                    }
                }
            }

            //fetch all datamembers represented by a field
            FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            foreach (FieldInfo field in fields)
            {
                //only process fields that are represented by a datamemberattribute
                if (field.GetCustomAttributes(typeof(DataMemberAttribute), false).Length > 0)
                {
                    //do not try to reflect fields of object type
                    if (field.FieldType != typeof(object))
                    {
                        Type t = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                        if (!result.Contains(t))
                        {
                            ParseKnownTypes(t, result);
                        }
                    }
                }
            }
        }
    }
}
