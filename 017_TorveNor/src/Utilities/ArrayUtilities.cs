using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities
{
	/// <summary>
    /// Utility class for some common array operations.
	/// </summary>
    public static class ArrayUtilities
    {
        /// <summary>
        /// Cache of element type to array type, filled lazily by GetArrayTypeFromType so
        /// MakeArrayType runs once per type.
        /// </summary>
        private static SyncDictionary<Type, Type> types = new SyncDictionary<Type, Type>();

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506")]
        public static IEnumerable<Difference<T>> GetDifferences<T>(IEnumerable<T> first, IEnumerable<T> second)
        {
            // The change test always returns false, so this overload reports only Removed, Added
            // and Moved, never Modified or MovedModified.
            foreach (Difference<T> d in GetDifferences<T>(first, second, (a, b) => Object.Equals(a, b), (a, b) => false))
            {
                yield return d;
            }
            yield break;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506")]
        public static IEnumerable<Difference<T>> GetDifferences<T>(IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> equal)
        {
            foreach (Difference<T> d in GetDifferences<T>(first, second, equal, (a, b) => false))
            {
                yield return d;
            }
            yield break;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720")]
        public static IEnumerable<Difference<T>> GetDifferences<T>(IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> same, Func<T, T, bool> changed)
        {
            // Output order is: removals from last to first, then forward moves and modifications
            // in second's order, then backward moves in reverse of discovery, then additions in
            // order. Callers applying the differences to first in sequence rely on this order.
            Int32 index = 0;

            List<Difference<T>> removedItems = new List<Difference<T>>();

            foreach (T item in first)
            {
                T foundItem;
                // Matching uses the first equal item, so duplicates in one sequence all pair with
                // the same item in the other. Each lookup scans the other sequence, so the cost is
                // about first.Count times second.Count comparisons, and both sequences are
                // enumerated many times.
                Int32 position = ArrayUtilities.IndexOf(second, item, same, out foundItem);
                if (position == -1)
                {
                    // foundItem is default(T) here because IndexOf found nothing; the item removed
                    // is carried in First.
                    removedItems.Add(new Difference<T>(item, index, foundItem, -1, DifferenceType.Removed));
                }
                index++;
            }

            // reverse order of removed items
            for (index = removedItems.Count - 1; index >= 0; index--)
                yield return removedItems[index];

            // Index is reused as the position counter over second after serving as the loop
            // variable for removals.
            index = 0;

            List<Difference<T>> addedItems = new List<Difference<T>>();

            Stack<Difference<T>> movedItems = new Stack<Difference<T>>();

            foreach (T item in second)
            {
                T foundItem;
                Int32 position = ArrayUtilities.IndexOf(first, item, same, out foundItem);
                if (position == -1)
                {
                    addedItems.Add(new Difference<T>(foundItem, -1, item, index, DifferenceType.Added));
                }
                else if (position != index)
                {
                    Difference<T> diff = new Difference<T>(foundItem, position, item, index,
                        changed(foundItem, item) ? DifferenceType.MovedAndModified : DifferenceType.Moved);
                    // An item whose old position is after its new one is yielded at once; one that
                    // moved toward the end is held on the stack and yielded after the pass, last
                    // found first. Example: first [A,B,C], second [C,A,B] yields C (2 to 0) at
                    // once, then stacks A (0 to 1) and B (1 to 2) and pops B before A.
                    if (position > index)
                        yield return diff;
                    else
                        movedItems.Push(diff);
                }
                else if (changed(foundItem, item))
                {
                    yield return new Difference<T>(foundItem, position, item, index, DifferenceType.Modified);
                }
                index++;
            }

            while (movedItems.Count > 0)
                yield return movedItems.Pop();

            foreach (Difference<T> diff in addedItems)
                yield return diff;

            yield break;
        }

        public static Int32 IndexOf<T>(IEnumerable<T> list, T element, Func<T, T, bool> equal, out T foundElement)
        {
            Int32 index = 0;
            foreach (T item in list)
            {
                // Arguments are passed as (item from list, element sought), which matters if the
                // equality delegate is not symmetric.
                if (equal(item, element))
                {
                    foundElement = item;
                    return index;
                }
                index++;
            }

            foundElement = default(T);
            return -1;
        }

        /// <summary>
        /// Gets the array type for the given system type.
        /// </summary>
        /// <param name="type">Type to get the array type of.</param>
        /// <returns>The array version of the given type.</returns>
        public static Type GetArrayTypeFromType(Type type)
        {
            Type storedType = null;
            // The check and the store are separate steps, so two threads may both build the array
            // type; each call of MakeArrayType yields an equal Type, so the second store only
            // overwrites with an equivalent value.
            if (types.TryGetValue(type, out storedType))
                return storedType;

            Type result = type.MakeArrayType();
            types[type] = result;
            return result;
        }

        /// <summary>
        /// Clone an array of cloneable data.
        /// </summary>
        public static T[] Clone<T>(T[] array) where T : Data.ICloneableData
        {
            //create a new list to hold our clone
            List<T> CloneList = new List<T>();
            //for each value in the given array
            foreach (T data in array)
            {
                //lets see if this value is set
                if (object.Equals(data, default(T)))
                {
                    //set it in the new array too
                    CloneList.Add(default(T));
                }
                //other wise, we have to clone
                else
                {
                    //clone the data and cast it to its base type
                    CloneList.Add((T)data.CloneData());
                }
            }
            //return the list as an array
            return CloneList.ToArray();
        }

        /// <summary>
        /// Order is ignored: both arrays are copied and sorted, so [1,2,2] matches [2,1,2].
        /// Elements must be mutually comparable or Array.Sort throws, and a null element fails the
        /// Equals call below unless sorting already threw.
        /// </summary>
        public static bool ArraysMatch(this object[] array1, object[] array2)
        {
            if (array1 == null && array2 == null)
                return true;
            if (array1 == null || array2 == null)
                return false;
            if (array1.Length != array2.Length)
                return false;

            // Sorting works on shallow clones so the callers' arrays keep their order.
            object[] tempArray1 = (object[])array1.Clone();
            object[] tempArray2 = (object[])array2.Clone();

            Array.Sort(tempArray1);
            Array.Sort(tempArray2);
            for (Int32 i = 0; i < tempArray1.Length; i++)
            {
                if (!tempArray1[i].Equals(tempArray2[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Compares only up to the shorter length, so an empty array starts the same as any array;
        /// two nulls give false, unlike ArraysMatch.
        /// </summary>
        public static bool ArraysStartSame(this object[] array1, object[] array2)
        {
            if (array1 == null || array2 == null)
            {
                return false;
            }

            Int32 minLength = Math.Min(array1.Length, array2.Length);
            for (Int32 i = 0; i < minLength; i++)
            {
                // Calls Equals on the element of array1, so a null there throws.
                if (!array1[i].Equals(array2[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a version of the array with all null values removed.
        /// </summary>
        /// <typeparam name="T">Type of array items.</typeparam>
        /// <param name="array">Array to clean.</param>
        /// <returns>Cleaned array.</returns>
        public static T[] CleanNulls<T>(Array array)
        {
            List<T> mapping = new List<T>();
            if (array != null)
            {
                // The foreach casts each element to T, so an array holding an element of another
                // type throws InvalidCastException.
                foreach (T obj in array)
                {
                    if (obj != null)
                        mapping.Add(obj);
                }
            }
            return mapping.ToArray();
        }

        /// <summary>
        /// Removes all empty strings and nulls out of a given array.
        /// </summary>
        /// <param name="array">Array to search.</param>
        /// <returns>Cleaned array.</returns>
        public static String[] CleanEmptyAndNull(String[] array)
        {
            List<String> mapping = new List<String>();
            if (array != null)
            {
                for(int index = 0; index < array.Length; index++)
                {
                    String str = array[index];
                    if (str != null && str.Length > 0)
                        mapping.Add(str);
                }
            }
            return mapping.ToArray();
        }

        /// <summary>
        /// Check if the given array is empty (has no items).
        /// </summary>
        /// <param name="arr">Array.</param>
        /// <returns>True if the array is empty or null.</returns>
        public static bool IsEmpty(this Array arr)
        {
            return arr == null || arr.Length == 0;
        }

        /// <summary>
        /// Check if the array is NOT empty.
        /// </summary>
        /// <param name="array">Array to check.</param>
        /// <returns>True if it is not null and has items in it.</returns>
        public static bool IsNotEmpty(this Array array)
        {
            return array != null && array.Length > 0;
        }

        /// <summary>
        /// Check if the array contains any duplicates in the array.
        /// </summary>
        /// <param name="array">Array to check.</param>
        /// <returns>True if the array contains any duplicates, false if all of the items are unique.</returns>
        public static bool HasDuplicates(Array array)
        {
            var cont = false;

            var aList = new List<Object>();

            //We want to add all the items in the list to the result.
            //This must be done by enummerator since a multi-dimensional array does
            //out put it's rows from the GetValue.
            var enumerate = array.GetEnumerator();
            while (enumerate.MoveNext())
            {
                aList.Add(enumerate.Current);
            }

            //then we sort it
            aList.Sort();

            //then we loom over it to check for duplicates.
            //Since its sorted we dont need to double to a compare to itself after.
            //We can just do one plus compare, and be done with it.
            for (var i = 1; i < aList.Count; i++)
            {
                //if they equal eachother return true
                if (aList[i].Equals(aList[i - 1]))
                {
                    cont = true;
                    break;
                }
            }
            return cont;
        }

        public static bool AreEqual<T>(this IEnumerable<T> a, IEnumerable<T> b)
        {
            return ArrayUtilities.AreEqual(a, b, (first, second) => Object.Equals(first, second));
        }

        public static bool AreEqual<T>(this IEnumerable<T> a, IEnumerable<T> b, Func<T, T, bool> equal)
        {
            if ((a == null && b != null) || (a != null && b == null))
                return false;
            if (a == null && b == null)
                return true;

            using (var enumA = a.GetEnumerator())
            using (var enumB = b.GetEnumerator())
            {
                bool hasNextA;
                bool hasNextB;
                // The single & is needed so both enumerators advance each round; with && the
                // second would stop moving once the first ends and lengths could not be compared.
                while ((hasNextA = enumA.MoveNext()) & (hasNextB = enumB.MoveNext()))
                {
                    if (!equal(enumA.Current, enumB.Current))
                        return false;
                }

                // Arrays were of different lengths
                if (hasNextA != hasNextB && (hasNextA || hasNextB))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Checks if the arrays are equal.  Does not sort arrays.
        /// </summary>
        /// <param name="a">Array 1.</param>
        /// <param name="b">Array 2.</param>
        /// <param name="checkArrayContent">true/false check sub arrays.</param>
        /// <returns>True if the given arrays are equal.</returns>
        public static bool AreArraysEqual(this Array a, Array b, Boolean checkArrayContent = false)
        {
            // Despite the name, with checkArrayContent false only nulls and lengths are compared;
            // the elements themselves are not.
            return AreArraysEqualWithSorting(a, b, false, checkArrayContent);
        }

        public static bool AreArraysEqualWithSorting(Array a, Array b, Boolean sort, Boolean checkArrayContent = false)
        {
            // If one is null and not the other, the arrays are not equal
            if ((a == null && b != null) || (a != null && b == null))
                return false;

            // If both are null, they are the same
            if (a == null && b == null)
                return true;

            // Check the lengths to see if they are equal
            if (a.Length != b.Length)
                return false;

            // Clone the arrays to sort, if marked to do so
            if (sort && typeof(IComparable).IsAssignableFrom(a.GetType().GetElementType()))
            {
                Array newA = Array.CreateInstance(
                    a.GetType().GetElementType(),
                    a.Length);
                Array newB = Array.CreateInstance(
                    a.GetType().GetElementType(),
                    a.Length);

                Array.Copy(a, newA, a.Length);
                // newB uses a's element type, so b must hold elements assignable to it or
                // Array.Copy throws.
                Array.Copy(b, newB, a.Length);

                Array.Sort(newA);
                Array.Sort(newB);

                a = newA;
                b = newB;
            }

            if (checkArrayContent)
            {
                // Check inner message params
                for (Int32 i = 0; i < a.Length; i++)
                {
                    // GetValue with one index means only single-dimensional arrays can be compared
                    // here; nested arrays are compared recursively, unsorted, with content checks
                    // on.
                    if (!AreElementsEqual(a.GetValue(i), b.GetValue(i), true))
                        return false;
                }
            }

            return true;
        }

        public static Boolean AreElementsEqual(this Object a, Object b, Boolean checkArrayContent = true)
        {
            if (checkArrayContent && a is Array && b is Array)
            {
                if (!AreArraysEqual((Array)a, (Array)b, true))
                    return false;
            }
            else if (!Object.Equals(a, b))
                return false;

            return true;
        }

        public static Boolean StartsWith<T>(this IEnumerable<T> list, IEnumerable<T> value)
        {
            return ArrayUtilities.StartsWith<T>(list, value, (first, second) => Object.Equals(first, second));
        }

        public static Boolean StartsWith<T>(this IEnumerable<T> list, IEnumerable<T> value, Func<T, T, bool> equal)
        {
            if (list == null)
                return false;
            // A null prefix counts as a prefix of any non-null list, while a null list never
            // starts with anything.
            if (value == null)
                return true;

            using (var enumList = list.GetEnumerator())
            using (var enumValue = value.GetEnumerator())
            {
                bool hasNextList;
                bool hasNextValue;
                // Both enumerators advance each round for the same reason as AreEqual; a longer
                // list than value still starts with it.
                while ((hasNextList = enumList.MoveNext()) & (hasNextValue = enumValue.MoveNext()))
                {
                    if (!equal(enumList.Current, enumValue.Current))
                        return false;
                }

                // The list is shorter than the value
                if (!hasNextList && hasNextValue)
                    return false;

                return true;
            }
        }

        public static Type GetListElementType(Type type)
        {
            if (type.IsArray)
                return type.GetElementType();
            else
            {
                // Only a generic IList<T> interface counts, so a type implementing only
                // IEnumerable<T> throws. With several IList<> interfaces, the first one returned
                // is used.
                foreach (var i in new[] { type }.Concat(type.GetInterfaces()))
                {
                    if (i.IsGenericType) // Gets list of T
                    {
                        if (i.GetGenericTypeDefinition() == typeof(IList<>))
                        {
                            return i.GetGenericArguments()[0];
                        }
                    }
                }
            }

            throw new InvalidOperationException("Could not find any list definition for the specified type.");
        }

        public static IEnumerable<T> ExpandLists<T>(this IEnumerable<T[]> lists)
        {
            if (lists == null)
                yield break;
            else
            {
                foreach (var list in lists)
                {
                    if (list != null)
                    {
                        foreach (var item in list)
                        {
                            yield return item;
                        }
                    }
                }
            }
        }

        public static IEnumerable<T> ExpandLists<T>(this IEnumerable<IEnumerable<T>> lists)
        {
            if (lists == null)
                yield break;
            else
            {
                foreach (var list in lists)
                {
                    if (list != null)
                    {
                        foreach (var item in list)
                        {
                            yield return item;
                        }
                    }
                }
            }
        }

        public static IEnumerable<TSource> Distinct<TSource, TResult>(this IEnumerable<TSource> list, Func<TSource, TResult> selector)
        {
            // Keeps the first item of each key group; GroupBy keeps groups in order of the key's
            // first occurrence, so the original order of survivors is kept.
            return list.GroupBy(selector).Select(group => group.First());
        }

        public static Array InsertItem(this Array source, Int32 index, Object item)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // The new array keeps the source element type. index may equal Length to append;
            // values outside 0..Length throw from SetValue or Array.Copy.
            Array target = Array.CreateInstance(source.GetType().GetElementType(), source.Length + 1);

            if (index > 0)
                Array.Copy(source, 0, target, 0, index);
            target.SetValue(item, index);
            if (index < source.Length)
                Array.Copy(source, index, target, index + 1, source.Length - index);

            return target;
        }

        public static Array RemoveItem(Array source, Int32 index)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (index < 0)
                throw new ArgumentOutOfRangeException("index");
            if (index >= source.Length)
                throw new ArgumentOutOfRangeException("index");

            // Elements before index keep their position and those after shift down by one; for a
            // one-element source the result is empty.
            Array target = Array.CreateInstance(source.GetType().GetElementType(), source.Length - 1);
            for (Int32 i = 0; i < source.Length; i++)
            {
                if (i < index)
                    target.SetValue(source.GetValue(i), i);

                if (i > index)
                    target.SetValue(source.GetValue(i), i - 1);
            }
            return target;
        }

        /// <summary>
        /// True when every item of values is in source.
        /// </summary>
        public static bool ContainsAll<T>(this T[] source, params T[] values)
        {
            return values.All(value => source.Contains(value));
        }

        public static bool ContainsAny<T>(this T[] source, params T[] values)
        {
            return source != null && values.Any(value => source.Contains(value));
        }

        public static bool ContainsAny(this string str, params string[] values)
        {
            // A null values array throws here only when str is non-empty; a null entry in values
            // makes Contains throw.
            if (!string.IsNullOrEmpty(str) && values.Length > 0)
            {
                foreach (string value in values)
                {
                    if (str.Contains(value))
                        return true;
                }
            }

            return false;
        }

        public static Boolean IsSuperSetOf(Array super, Array sub)
        {
            // A null sub counts as contained in anything, including null. Duplicates in sub are
            // not counted, so [1,1] is a superset check that passes against [1,1,2] and also
            // against [1,5] only if lengths allow.
            if ((super == null && sub == null) || (super != null && sub == null))
                return true;

            if (super == null && sub != null)
                return false;

            // This length check rejects a shorter super even when sub holds repeats that super
            // covers, e.g. super [1] against sub [1,1].
            if (super.Length < sub.Length)
                return false;

            for (Int32 subIndex = 0; subIndex < sub.Length; subIndex++)
            {
                Boolean found = false;
                Object subValue = sub.GetValue(subIndex);
                for (Int32 superIndex = 0; superIndex < super.Length; superIndex++)
                {
                    if (ArrayUtilities.AreElementsEqual(subValue, super.GetValue(superIndex), true))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Skips over null items in an enumeration.  Also nullable items with no value.
        /// </summary>
        /// <param name="enumeration">List of items.</param>
        /// <returns>List of items with no nulls.</returns>
        public static IEnumerable<T> SkipNulls<T>(this IEnumerable<T> enumeration)
        {
            return enumeration.Where(item => item != null);
        }

        public static String GetArrayString(Array array)
        {
            List<String> strList = new List<string>();
            // Null elements format as empty text, so [a,null,b] gives "a;;b"; a null array throws.
            foreach (object obj in array)
                strList.Add(String.Format("{0}", obj));

            return String.Join(";", strList.ToArray());
        }
    }
}
