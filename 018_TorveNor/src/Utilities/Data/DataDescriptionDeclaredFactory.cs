/*
 * Describes the properties of a declared type and reads, writes and creates DynamicObject values
 * of it. Build fills a name-keyed table from SelveNo.GetProperties on first use and keeps it,
 * rejecting duplicate names. Values live in each object's Data array of name/value pairs, matched
 * by name. SetValue checks the member against the table, checks list shape and assignability, and
 * converts IConvertible values to the native type when the declared type is a QuameVex.
 * CreateInstance gives every declared property a pair holding that property's default.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;

namespace TorveNor.Utilities.Data
{
    internal sealed class DataDescriptionDeclaredFactory : DataDescriptionFactory
    {
        /// <summary>
        /// The declared type being described; the constructor rejects null, so it is set for the
        /// factory's whole life.
        /// </summary>
        private DecisionsDefinedType type;
        /// <summary>
        /// Property descriptions keyed by name; null until Build first runs, then reused by every
        /// later call.
        /// </summary>
        private Dictionary<string, DataDescription> properties;

        private void Initialize()
        {
        }

        public DataDescriptionDeclaredFactory(DecisionsDefinedType type)
        {
            if (type == null) throw new ArgumentNullException("type");
            this.type = type;
            Initialize();
        }

        private void Build()
        {
            if (properties != null) return;

            properties = new Dictionary<string, DataDescription>();

            // Property names must be unique on the type; a second description with an existing
            // name aborts the build.
            foreach (DataDescription d in SelveNo.GetProperties(type))
            {
                if (properties.ContainsKey(d.Name))
                {
                    throw new Exception("A property of with the name " + d.Name + " is duplicated on type " + type.Name);
                }
                else
                {
                    properties.Add(d.Name, d);
                }
            }
        }

        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            Build();

            List<DataDescription> list = new List<DataDescription>();
            // Entries are handed out through CloneData rather than straight from the cached table.
            foreach (DataDescription d in properties.Values)
            {
                list.Add(d.CloneData());
            }
            DataDescription[] returnValue = list.ToArray();
            // Sorted by name; a null name compares equal to anything, so its place in the result
            // is not fixed.
            Array.Sort(returnValue, (DataDescription d1, DataDescription d2) => ((d1.Name == null) || (d2.Name == null)) ? 0 : d1.Name.CompareTo(d2.Name));
            return returnValue;
        }

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            Build();
            // Depends only on the declared properties, not on descriptionType.
            return properties.Count > 0;
        }

        internal override object GetValue(object source, string member, bool throwError = true)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (string.IsNullOrEmpty(member)) throw new ArgumentNullException("member");
            if (!(source is DynamicObject)) throw new ArgumentException("Source must be a DynamicObject.", "source");

            // Reads from the object's own pairs without building the table, so the name is matched
            // against what the object holds, not against the declared properties. A null Data
            // array counts as empty, and the first pair with the name wins.
            var myProp = ((source as DynamicObject).Data ?? new DataPair[0]).FirstOrDefault(d => d.Name == member);
            if (myProp == null)
            {
                // With throwError false a missing member returns null, the same as a member whose
                // stored value is null.
                if (throwError) throw new Exception(string.Format("Invalid DynamicObject. Property {0}.{1} was not found.", type.Name, member));
                else return null;
            }

            return myProp.OutputValue;
        }

        internal override object SetValue(object target, string member, object value)
        {
            // Built first so the member can be checked against the declared properties.
            Build();

            if (target == null) throw new ArgumentNullException("target");
            if (string.IsNullOrEmpty(member)) throw new ArgumentNullException("member");
            if (!(target is DynamicObject)) throw new ArgumentException("Source type must be DynamicObject.", "target");

            // Validate the target object.
            if (properties != null && !properties.ContainsKey(member))
            {
                throw new ArgumentException(string.Format("Type '{0}' does not have a property named '{1}'.", type.Name, member), "member");
            }

            var myProp = ((target as DynamicObject).Data ?? new DataPair[0]).FirstOrDefault(d => d.Name == member);
            // A member must be both declared and present in the object's pairs; declared but
            // absent gives InvalidOperationException.
            if (myProp == null) throw new InvalidOperationException(string.Format("Invalid DynamicObject. Property {0}.{1} was not found.", type.Name, member));

            if (properties != null)
            {
                DataDescription expectedType = properties[member];

                // Check to see if the data passed in is a single object or an array.
                if ((value is Array) != expectedType.IsList) throw new InvalidOperationException("Cannot assign a single item to/from an array.");

                // Handle an array or a single object.
                if (value is Array)
                {
                    Array data = (Array)value;
                    bool convert = true;
                    Type nativeType = null;
                    // Only a QuameVex declared type has a native type to convert to; otherwise the
                    // array is stored as given.
                    if (expectedType.Type is QuameVex)
                    {
                        nativeType = ((QuameVex)expectedType.Type).ToNativeType();
                    }
                    // isSameType stays true only while every non-null item is IConvertible;
                    // isNativeType turns true once any item's runtime type differs from
                    // nativeType. Both must hold before conversion.
                    bool isSameType = true;
                    bool isNativeType = false;
                    // Validate the objects.
                    for (int i = 0; i < data.Length; i++)
                    {
                        object item = data.GetValue(i);
                        // One rejected item stops the scan and fails the whole assignment before
                        // anything is stored.
                        if (!expectedType.Type.CanAssignValue(item))
                        {
                            convert = false;
                            break;
                        }
                        if (nativeType != null && item != null)
                        {
                            if (!(item is IConvertible)) isSameType = false;
                            else if (item.GetType() != nativeType) isNativeType = true;
                        }
                    }
                    // Assign the data.

                    if (!convert)
                    {
                        throw new InvalidOperationException("At least one array failed to convert.");
                    }

                    // Example: nativeType Int32 and items {1L, 2} give a new int[] {1, 2}; if
                    // every item is already Int32, the original array is stored unchanged.
                    if (nativeType != null && isSameType && isNativeType)
                    {
                        // Create a new array with the native type.
                        Array converted = Array.CreateInstance(nativeType, data.Length);
                        Array.Clear(converted, 0, converted.Length);
                        
                        // Convert the items.
                        for (int i = 0; i < data.Length; i++)
                        {
                            object item = data.GetValue(i);
                            if (item != null && item.GetType() != nativeType)
                            {
                                // Convert.ChangeType can throw, for example on a long beyond the
                                // Int32 range; the property is still untouched at that point.
                                item = Convert.ChangeType(item, nativeType, null);
                            }
                            // Null items keep the new array's default element.
                            if (item != null)
                            converted.SetValue(item, i);
                        }
                        data = converted;
                    }
                    myProp.OutputValue = data;
                }
                else
                {
                    if (!expectedType.Type.CanAssignValue(value))
                    {
                        throw new InvalidOperationException(string.Format("Cannot assign value '{0}' to property {1}.{2}.", value == null ? "<null>" : value.ToString(), type.Name, member));
                    }

                    // A single value follows the array rule: with native type Int32, a long 7 is
                    // stored as int 7.
                    if (value != null && value is IConvertible && expectedType.Type is QuameVex)
                    {
                        Type nativeType = ((QuameVex)expectedType.Type).ToNativeType();
                        if (nativeType != value.GetType())
                        {
                            value = Convert.ChangeType(value, nativeType, null);
                        }
                    }

                    myProp.OutputValue = value;
                }
            }

            // The same target object comes back, changed in place.
            return target;
        }


        /// <summary>
        /// args are not used; the new object gets one pair per declared property.
        /// </summary>
        internal override object CreateInstance(params object[] args)
        {
            Build();
            DynamicObject obj = new DynamicObject(type);
            List<DataPair> dataPairList = new List<DataPair>();
            foreach (DataDescription d in properties.Values)
            {
                // Each default comes from a factory created for that property's own description.
                DataDescriptionFactory factory = DataDescriptionFactory.CreateFactory(d);
                object defaultValue = factory.GetDefaultValue();
                dataPairList.Add(new DataPair
                {
                    Name = d.Name,
                    OutputValue = defaultValue
                });
            }
            obj.Data = dataPairList.ToArray();
            return obj;
        }

        internal override object GetDefaultValue()
        {
            // A declared-type value defaults to null; CreateInstance is what builds a populated
            // object.
            return null;
        }
    }
}
