/*
 * Builds sample instances of arbitrary types by reflection. GetDefaultValue chooses a value by the
 * kind of type: arrays get two sample elements, Nullable wrappers are unwrapped, strings and
 * simple types get fixed values, and concrete classes are created with Activator and then filled
 * by PopulateSampleObject. The two methods call each other recursively and pass one dictionary
 * keyed by type between them. A type already in that dictionary is reused rather than built again,
 * so self-referencing object graphs end instead of recursing forever.
 */
using TorveNor.Design.DataStructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.APIService
{
 internal class PopulateSampleDataHelper
    {
        /// <summary>
        /// Shared by all calls; it only reports properties that could not be filled.
        /// </summary>
        private static Log LOG = new Log("View Integration");
        /// <summary>
        /// Starts a fresh build with no shared dictionary. With populateWithSampleData false,
        /// nullable types give null, strings give an empty string, and classes are created but left
        /// unfilled.
        /// </summary>
        public static object GetDefaultValue(Type t, bool populateWithSampleData = true)
        {
            return GetDefaultValue(t, populateWithSampleData, null);
        }
        private static object GetDefaultValue(Type t, bool populateWithSampleData, Dictionary<Type, object> sampleObjectsDicts)
        {
            if (t.IsArray)
            {
                // Arrays always get exactly two elements. Each element is built with sample data
                // on, even when the caller asked for plain defaults.
                Array array = Array.CreateInstance(t.GetElementType(), 2);
                array.SetValue(GetDefaultValue(t.GetElementType(), true, sampleObjectsDicts), 0);
                array.SetValue(GetDefaultValue(t.GetElementType(), true, sampleObjectsDicts), 1);
                return array;
            }
            else
            {
                // In default mode a Nullable<T> is null. In sample mode it is unwrapped, so int?
                // is filled the same way as int.
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    if (!populateWithSampleData)
                    {
                        return null;
                    }
                    t = Nullable.GetUnderlyingType(t);
                }
                if (t == typeof(string))
                {
                    if (!populateWithSampleData)
                    {
                        return string.Empty;
                    }

                    return "StringValue";
                }

                if (t == typeof(char))
                {
                    return 0;
                }
                // Simple types, as judged by DefinedDataStructure.IsSimpleType on the full name,
                // get default(T) by invoking GetDefault<T> through reflection, because default
                // cannot be written for a type known only at run time. For example, int gives 0
                // and bool gives false.
                if (DefinedDataStructure.IsSimpleType(t.FullName))
                {
                    return typeof(PopulateSampleDataHelper).GetMethod("GetDefault").MakeGenericMethod(t).Invoke(null, null);
                }
                // Abstract types, interfaces and open generic types cannot be created, so they
                // fall through to null.
                if (!t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters)
                {
                    // A type already built earlier in this graph returns that same object, which
                    // ends cycles.
                    if (sampleObjectsDicts != null && sampleObjectsDicts.ContainsKey(t))
                    {
                        return sampleObjectsDicts[t];
                    }
                    object result = Activator.CreateInstance(t);
                    if (populateWithSampleData)
                    {
                        if (sampleObjectsDicts == null)
                        {
                            sampleObjectsDicts = new Dictionary<Type, object>();
                        }
                        // The object is registered before it is populated, so a property of the
                        // same type finds it in the dictionary instead of starting another build.
                        sampleObjectsDicts[t] = result;
                        PopulateSampleObject(result, sampleObjectsDicts);
                    }
                    return result;
                }
                return null;
            }
        }
        /// <summary>
        /// Must stay public: the lookup by name in GetDefaultValue uses GetMethod without binding
        /// flags, which only finds public members.
        /// </summary>
        public static T GetDefault<T>()
        {
            return default(T);
        }
        /// <summary>
        /// Fills every writable public property whose type is not abstract. Nested classes are
        /// created, registered and populated recursively, while simple types and arrays go through
        /// GetDefaultValue.
        /// </summary>
        internal static void PopulateSampleObject(object sampleObject, Dictionary<Type, object> sampleObjectsDicts = null)
        {
            if (sampleObjectsDicts == null)
            {
                sampleObjectsDicts = new Dictionary<Type, object>();
            }
            PropertyInfo[] writableProperties = (from p in sampleObject.GetType().GetProperties()
                                    where p.CanWrite && !p.PropertyType.IsAbstract
                                    select p).ToArray();
            foreach (PropertyInfo propertyInfo in writableProperties)
            {
                try
                {
                    bool isSimpleType = DefinedDataStructure.IsSimpleType(propertyInfo.PropertyType.FullName);
                    // Properties typed object, and arrays of abstract elements, are left untouched
                    // because no concrete sample can be made for them.
                    if (!(propertyInfo.PropertyType == typeof(object)) && (!propertyInfo.PropertyType.IsArray || !propertyInfo.PropertyType.GetElementType().IsAbstract))
                    {
                        if (!isSimpleType && !propertyInfo.PropertyType.IsArray)
                        {
                            object propertyValue = Activator.CreateInstance(propertyInfo.PropertyType);
                            // A type already in the dictionary is assigned the existing instance
                            // and is not populated again.
                            if (sampleObjectsDicts.ContainsKey(propertyInfo.PropertyType))
                            {
                                propertyInfo.SetValue(sampleObject, sampleObjectsDicts[propertyInfo.PropertyType]);
                                continue;
                            }
                            sampleObjectsDicts[propertyInfo.PropertyType] = propertyValue;
                            PopulateSampleObject(propertyValue, sampleObjectsDicts);
                            propertyInfo.SetValue(sampleObject, propertyValue);
                        }
                        else
                        {
                            object defaultValue = GetDefaultValue(propertyInfo.PropertyType, true, sampleObjectsDicts);
                            propertyInfo.SetValue(sampleObject, defaultValue);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure on one property, such as a type with no parameterless constructor,
                    // is logged and the loop moves on to the next property.
                    LOG.Warn(e, "Error testing types to populate sample object");
                }
            }
        }
    }
}
