/*
 * Supplies the accessors that data mapping offers on a list or array of one type: a count, the
 * first and last item, three write operations that return a new array, and "All ..." readers that
 * gather every item, or one member from every item. Accessors builds fresh accessor objects on
 * each read: seven fixed ones, then one per readable member that DataDescriptionFactory reports
 * for the type. Every accessor receives the same type and treats it as the element type. First and
 * Last report it as their data type, and the write and "All" accessors build arrays of it with
 * ArrayList.ToArray(Type).
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TorveNor.Design.Flow.Mapping;


namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// DataExtensionRegistration.HasExtensions registers one of these for a type the first time
    /// that type is asked about as a list.
    /// </summary>
    public class ArrayDataProvider : IDataExtensionProvider
    {
        private const string Property_Read_Count = "Count";        
        internal const string Property_Read_First = "First";
        internal const string Property_Read_Last = "Last";
        public const string Property_Write_Add = "Add at end";
        public const string Property_Write_Insert = "Insert at begining";
        public const string Property_Write_Replace = "Replace items";

        /// <summary>
        /// Name of the accessor that returns the items themselves as an array, kept apart from the
        /// per-member names built from the prefix below.
        /// </summary>
        private const string Property_Read_All_Prefix_Legacy = "All Items as Array";
        /// <summary>
        /// Joined with a member name, so member "Name" gives the accessor name "All Name".
        /// </summary>
        internal const string Property_Read_All_Prefix = "All ";

        /// <summary>
        /// Set once by the constructor and handed to every accessor built in Accessors.
        /// </summary>
        private Type forType;
        public ArrayDataProvider(Type forType)
        {
            this.forType = forType;
        }


        public IDataMemberAccessor[] Accessors
        {
            get
            {
                // The fixed accessors come first in this order. The per-member "All" accessors
                // follow in the order the description factory returns them.
                List<IDataMemberAccessor> vals = new List<IDataMemberAccessor>();
                vals.Add(new CountProvider(forType));
                vals.Add(new FirstProvider(forType));
                vals.Add(new LastProvider(forType));
                vals.Add(new AddProvider(forType));
                vals.Add(new InsertProvider(forType));
                vals.Add(new ReplaceProvider(forType));
                vals.Add(new LegacyAllProvider(forType));
                // A null result from GetDescriptions is replaced with an empty array, so a type
                // with no readable descriptions still gets the seven fixed accessors.
                foreach (DataDescription description in DataDescriptionFactory.CreateFactory(forType, false, false).GetDescriptions(DataDescriptionType.Read) ?? new DataDescription[0])
                {
                    // DataUtilities.GetNativeType gives the member's type, which
                    // AllProvider.DataType turns into an array type.
                    vals.Add(new AllProvider(description.Name, DataUtilities.GetNativeType(description), forType));
                }
                return vals.ToArray();
            }
        }

        private class CountProvider : BaseExtensionDataAccessor
        {
            public CountProvider(Type declaringType)
                : base(Property_Read_Count, typeof(int), declaringType, false)
            {

            }

            /// <summary>
            /// Only a real Array reports its Length. A List&lt;T&gt;, any other non-array source,
            /// and null all give 0, though First and Last accept any IList.
            /// </summary>
            public override object GetValue(object source)
            {
                if (source is Array)
                    return ((Array)source).Length;
                return 0;
            }
        }
        private class FirstProvider : BaseExtensionDataAccessor
        {
            public FirstProvider(Type declaringType)
                : base(Property_Read_First, declaringType, declaringType, false)
            {

            }

            /// <summary>
            /// Returns null rather than throwing when the source is not an IList or holds no items.
            /// </summary>
            public override object GetValue(object source)
            {
                if (!(source is IList))
                    return null;
                IList list = (IList)source;
                if (list.Count == 0)
                    return null;
                return list[0];
            }
        }

        private class LastProvider : BaseExtensionDataAccessor
        {
            public LastProvider(Type declaringType)
                : base(Property_Read_Last, declaringType, declaringType, false)
            {

            }

            public override object GetValue(object source)
            {
                if (!(source is IList))
                    return null;
                IList list = (IList)source;
                if (list.Count == 0)
                    return null;
                // For items {4, 7, 9}, Count is 3, so this reads index 2 and returns 9.
                return list[list.Count - 1];
            }
        }

        /// <summary>
        /// Hidden from designers and writable. GetValue hands back the source unchanged; the work
        /// is done in SetValue.
        /// </summary>
        private class AddProvider : BaseExtensionDataAccessor
        {
            public AddProvider(Type declaringType)
                : base(Property_Write_Add, declaringType, declaringType, true)
            {

            }
            public override object GetValue(object source)
            {
                return source;
            }
            public override bool CanWrite
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Arrays have a fixed length, so the items are copied into an ArrayList, the value is
            /// appended, and a new array of element type DataType is returned. The target is left
            /// unchanged, so the caller must store the result. For int[] {1, 2} and value 3 the
            /// result is int[] {1, 2, 3}. If target is not an Array, the cast yields null and the
            /// ArrayList constructor throws.
            /// </summary>
            public override object SetValue(object target, object value)
            {
                ArrayList list = new ArrayList((ICollection)(target as Array));
                list.Add(value);
                return list.ToArray(DataType);
            }
        }

        private class InsertProvider : BaseExtensionDataAccessor
        {
            public InsertProvider(Type declaringType)
                : base(Property_Write_Insert, declaringType, declaringType, true)
            {

            }
            public override object GetValue(object source)
            {
                return source;
            }
            public override bool CanWrite
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Same copy as in Add, but the value goes to index 0, so {1, 2} with 3 gives {3, 1,
            /// 2}.
            /// </summary>
            public override object SetValue(object target, object value)
            {
                ArrayList list = new ArrayList((ICollection)(target as Array));
                list.Insert(0, value);
                return list.ToArray(DataType);
            }
        }

        private class ReplaceProvider : BaseExtensionDataAccessor
        {
            public ReplaceProvider(Type declaringType)
                : base(Property_Write_Replace, declaringType, declaringType, true)
            {

            }
            public override object GetValue(object source)
            {
                return source;
            }
            public override bool CanWrite
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// The target is ignored. The result is a new one-item array of element type DataType,
            /// so value 5 gives int[] {5}.
            /// </summary>
            public override object SetValue(object target, object value)
            {
                ArrayList list = new ArrayList() { value};
                return list.ToArray(DataType);
            }
        }

        private class LegacyAllProvider : BaseExtensionDataAccessor
        {
            /// <summary>
            /// Accepts either the element type or an array type. Either way DataType ends up as an
            /// array type, and its element type sets the type of the result in GetValue.
            /// </summary>
            public LegacyAllProvider(Type fieldType)
                : base(Property_Read_All_Prefix_Legacy, fieldType.IsArray ? fieldType : fieldType.MakeArrayType(), fieldType, false)
            {

            }

            public override object GetValue(object source)
            {
                if (!(source is IList))
                    return null;
                IList list = (IList)source;
                ArrayList vals = new ArrayList();
                foreach (object ii in list)
                    vals.Add(ii);

                // Copies each item into a fresh array of the element type, so changing the result
                // does not touch the source list.
                return vals.ToArray(DataType.GetElementType());
            }
        }

        private class AllProvider : BaseExtensionDataAccessor
        {
            /// <summary>
            /// The member read from each item. The accessor's own name is this member name with the
            /// "All " prefix.
            /// </summary>
            private readonly string _fieldName;
            public AllProvider(string fieldName, Type fieldType, Type declaringType)
                : base(Property_Read_All_Prefix + fieldName, fieldType, declaringType, false)
            {
                this._fieldName = fieldName;
            }
            /// <summary>
            /// If the member is already an array, its type is kept as it is; otherwise it is
            /// wrapped. So string gives string[], and string[] stays string[].
            /// </summary>
            public override Type DataType
            {
                get
                {
                    Type nativeType = base.DataType;
                    if (nativeType.IsArray)
                        return nativeType;
                    return nativeType.MakeArrayType();
                }
            }

            /// <summary>
            /// Reads _fieldName from each item through DataUtilities.GetValue, skips null values,
            /// and flattens array values one level into the result. Items whose Tags are {"a",
            /// "b"}, null and {"c"} give {"a", "b", "c"}. A source that is not an IList gives null.
            /// </summary>
            public override object GetValue(object source)
            {
                if (!(source is IList))
                    return null;
                IList list = (IList)source;
                ArrayList vals = new ArrayList();
                foreach (object ii in list)
                {
                    object val = DataUtilities.GetValue(ii, _fieldName, false, true);
                    if (val == null)
                        continue;
                    if (val is Array)
                    {
                        foreach (object arrayInto in (Array)val)
                            vals.Add(arrayInto);
                    }
                    else
                        vals.Add(val);
                }
                // The element type of DataType fits both plain and flattened values, because an
                // array member keeps its own array type in DataType.
                return vals.ToArray(DataType.GetElementType());
            }
        }
    }
}
