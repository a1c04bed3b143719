/*
 * Static helpers that compare, diff, copy, filter, flatten and grow arrays and sequences.
 * GetDifferences builds an edit list between two sequences by matching each item against the other
 * sequence through IndexOf. The equality helpers call each other: AreArraysEqual calls
 * AreArraysEqualWithSorting, which calls AreElementsEqual for each element, which calls back into
 * AreArraysEqual for nested arrays. IsSuperSetOf uses that same element test. The only shared
 * state is the cache of array types behind GetArrayTypeFromType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Common routines for manipulating data arrays
    /// </summary>
    public static class ArrayUtilities
    {
        /// <summary>
        /// Maps an element type to its single-dimensional array type, such as typeof(int) to
        /// typeof(int[]); within this class it is touched only by GetArrayTypeFromType.
        /// </summary>
        private static Dictionary<Type, Type> types = new Dictionary<Type, Type>();
        /// <summary>
        /// Uses object.Equals for matching and a change test that is always false, so Modified and
        /// MovedModified are never produced.
        /// </summary>
        public static IEnumerable<Difference<T>> GetDifferences<T>(IEnumerable<T> first, IEnumerable<T> second)
        {
            return GetDifferences(first, second, (a, b) => object.Equals(a, b), (a, b) => false);
        }

        public static IEnumerable<Difference<T>> GetDifferences<T>(IEnumerable<T> first, IEnumerable<T> second, Func<T, T, Boolean> equal)
        {
            return GetDifferences(first, second, (a, b) => equal(a, b), (a, b) => false);
        }

        /// <summary>
        /// This is a lazy iterator, so nothing runs until the result is enumerated, and both
        /// sequences are walked once for each item of the other. The output order is: removals from
        /// the highest first index down, then modifications and forward moves as they are met in
        /// second, then backward moves in reverse, then additions. For example, first [A,B,C]
        /// against second [B,C,A] yields Moved B 1→0 and Moved C 2→1 at once, then Moved A 0→2 from
        /// the stack.
        /// </summary>
        public static IEnumerable<Difference<T>> GetDifferences<T>(IEnumerable<T> first, IEnumerable<T> second, Func<T, T, Boolean> same, Func<T, T, Boolean> changed)
        {
            var lostData = new List<Difference<T>>();
            var i = 0;
            // This would be much easier with the actual System.Linq.Enumberable library, but Silverlight only brought a
            // limited support. We can't use ordered, so we should use a Last In Last Out queue. That would need to iterate
            // multiple times, since we will loos the original order, since we want to output index in terms of the original 
            // data. We might also want to output all of the add at the end of the enumeration, and not in the middle of the
            // checking for the remove. If we place them at the end of the comparison, we would need to have another list
            // to store those info. otherwise
            foreach (var item in first)
            {
                T other;
                // IndexOf returns the first match, so repeated equal items all resolve to the same
                // index; same is called with arguments in both orders across the two passes.
                Int32 indexInSecond = ArrayUtilities.IndexOf(second, item, same, out other);
                if (indexInSecond == -1)
                {
                    lostData.Add(new Difference<T>(item, i, other, -1, DifferenceType.Removed));
                }
                i++;
            }
            // Removals are yielded from the highest index to the lowest, so removing them in that
            // order leaves the indices of the ones still to apply unchanged.
            for (int j = lostData.Count - 1; j >= 0; j--)
            {
                yield return lostData[j];
            }
            i = 0;
            var added = new List<Difference<T>>();
            var moved = new Stack<Difference<T>>();
            foreach (var item in second)
            {
                T other;
                Int32 indexInFirst = ArrayUtilities.IndexOf(first, item, same, out other);
                if (indexInFirst == -1)
                {
                    // No match exists, so the old value is default(T) and the old index is -1;
                    // additions are held back until every other difference has been yielded.
                    added.Add(new Difference<T>(other, -1, item, i, DifferenceType.Added));
                    i++;
                    continue;
                }
                // i counts positions in second and is not adjusted for removals, so after a
                // removal earlier in first, later unchanged items are reported as moves.
                if (indexInFirst == i)
                {
                    if (changed(other, item))
                    {
                        yield return new Difference<T>(other, indexInFirst, item, i, DifferenceType.Modified);
                    }
                    i++;
                    continue;
                }

                var difference = new Difference<T>(other, indexInFirst, item, i, changed(other, item) ? DifferenceType.MovedModified : DifferenceType.Moved);
                // An item whose old index is ahead of its new one is yielded now; one whose old
                // index is behind it goes on the stack and comes out after the loop, last pushed
                // first.
                if (indexInFirst > i)
                {
                    yield return difference;
                }
                else
                {
                    moved.Push(difference);
                }
                i++;
            }
            while (moved.Count > 0)
            {
                yield return moved.Pop();
            }
            foreach (var item in added)
            {
                yield return item;
            }
        }
        /// <summary>
        /// Linear scan calling equal(listItem, element); with no match it returns -1 and sets
        /// foundElement to default(T).
        /// </summary>
        public static Int32 IndexOf<T>(IEnumerable<T> list, T element, Func<T, T, Boolean> equal, out T foundElement)
        {
            var i = 0;
            foreach (var item in list)
            {
                if (equal(item, element))
                {
                    foundElement = item;
                    return i;
                }
                i++;
            }
            foundElement = default(T);
            return -1;
        }

        /// <summary>
        /// Caches the array type made for each element type. The check and the add both run under
        /// the lock, since Dictionary is not safe for a read during a concurrent write, and so the
        /// same key is never added twice, which Dictionary.Add would reject.
        /// </summary>
        public static Type GetArrayTypeFromType(Type type)
        {
            lock (types)
            {
                if (types.ContainsKey(type))
                    return types[type];

                // MakeArrayType with no rank gives the zero-based single-dimensional type.
                Type result = type.MakeArrayType();
                types.Add(type, result);
                return result;
            }
        }

        /// <summary>
        /// Builds a new array of the same length in which every non-default element is replaced by
        /// its CloneData result cast back to T; array must not be null.
        /// </summary>
        public static T[] Clone<T>(T[] array) where T : ICloneableData
        {
            List<T> tempList = new List<T>();
            foreach (T item in array)
            {
                // Null references, or default values of a value type, are copied as default(T)
                // without calling CloneData.
                if (object.Equals(item, default(T)))
                    tempList.Add(default(T));
                else
                    tempList.Add((T)item.CloneData());
            }
            return tempList.ToArray();
        }

        /// <summary>
        /// Order-insensitive match that still counts repeats: [3,1,2] matches [2,3,1], but [1,1,2]
        /// does not match [1,2,2]. Two nulls match; one null does not.
        /// </summary>
        public static Boolean ArraysMatch(object[] array1, object[] array2)
        {
            if (array1 == null && array2 == null) // Obviously need to check this condition.
                return true;
            else if (array1 == null || array2 == null)
                return false;
            else if (array1.Length != array2.Length)
                return false;

            // Lot of extra code here just to sort .Net 1 compliant
            object[] tempArray1 = (object[])array1.Clone();
            object[] tempArray2 = (object[])array2.Clone();
            // Sorting works on the clones, so the callers' arrays keep their order; Array.Sort
            // needs elements it can compare and throws InvalidOperationException otherwise.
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
        /// Only the length of the shorter array is compared, so [1,2] and [1,2,3] return true, and
        /// so does an empty array against any array; a null argument returns false.
        /// </summary>
        public static Boolean ArraysStartSame(object[] array1, object[] array2)
        {
            if (array1 == null || array2 == null) // Obviously need to check this condition.
                return false;

            var minLength = Math.Min(array1.Length, array2.Length);
            for (int i = 0; i < minLength; i++)
            {
                if (!array1[i].Equals(array2[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Each element is cast to T while enumerating, so an element of another type throws
        /// InvalidCastException. A null array gives an empty result, not null.
        /// </summary>
        public static T[] CleanNulls<T>(Array array)
        {
            List<T> result = new List<T>();
            if (array != null)
            {
                foreach (T item in array)
                {
                    // For a non-nullable value type T this test is always true and nothing is
                    // dropped.
                    if (item != null)
                        result.Add(item);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Removes null and zero-length strings but keeps whitespace such as " "; a null array
        /// gives an empty array.
        /// </summary>
        public static String[] CleanEmptyAndNull(String[] array)
        {
            List<String> result = new List<String>();
            if (array != null)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    String item = array[i];
                    if (item != null && !String.IsNullOrEmpty(item))
                        result.Add(item);
                }
            }
            return result.ToArray();
        }


        /// <summary>
        /// Null counts as empty; for a multidimensional array Length is the total element count.
        /// </summary>
        public static Boolean IsEmpty(Array arr)
        {
            if (arr == null || arr.Length == 0)
                return true;
            else
                return false;
        }

        public static Boolean IsNotEmpty(Array array)
        {
            if (array != null && array.Length > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Sorts a copy and compares neighbours, so equal elements end up adjacent: [3,1,3] sorts
        /// to [1,3,3] and index 2 equals index 1. Arrays with fewer than two elements return false.
        /// The array must not be null, and its elements must be mutually comparable or Sort throws.
        /// </summary>
        public static Boolean HasDuplicates(Array array)
        {
            var dup = false;
            var temp = new List<Object>();

            var enumerator = array.GetEnumerator();
            while (enumerator.MoveNext())
                temp.Add(enumerator.Current);

            temp.Sort();
            for (int i = 1; i < temp.Count; ++i)
            {
                if (temp[i].Equals(temp[i - 1]))
                {
                    dup = true;
                    break;
                }
            }

            return dup;
        }

        /// <summary>
        /// Checks that both sequences hold equal elements in the same order.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static Boolean AreEqual<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            return AreEqual(a, b, (first, second) => object.Equals(first,second));
        }


        /// <summary>
        /// Two nulls are equal; a null against any non-null sequence is not, even an empty one.
        /// </summary>
        public static Boolean AreEqual<T>(IEnumerable<T> a, IEnumerable<T> b, Func<T, T, Boolean> equal)
        {
            if (a == null && b != null || a != null && b == null)
                return false;
            else if (a == null && b == null)
                return true;

            var enumA = a.GetEnumerator();
            var enumB = b.GetEnumerator();
            bool mvA, mvB;
            // The non-short-circuit & makes both MoveNext calls run every round, so after the loop
            // mvA and mvB both hold the last round's results.
            while ((mvA = enumA.MoveNext()) & (mvB = enumB.MoveNext()))
            {
                if (!equal(enumA.Current, enumB.Current))
                    return false;
            }
            // Different final flags mean one sequence still had an element: [1,2] against [1,2,3]
            // ends with mvA false and mvB true, giving false.
            if (mvA != mvB)
            {
                if (mvA || mvB)
                    return false;
            }
            return true;
        }

        /// <param name="a">Value1 Array</param>
        /// <param name="b">Value2 Array</param>
        /// <param name="checkArrayContent">Specify if need to check recursively</param>
        public static Boolean AreArraysEqual(Array a, Array b, Boolean checkArrayContent = false)
        {
            return AreArraysEqualWithSorting(a, b, false, checkArrayContent);
        }

        /// <summary>
        /// A null array counts as equal to a null or empty array, while null against a non-empty
        /// array is unequal. Beyond that, arrays of different lengths are unequal.
        /// </summary>
        public static Boolean AreArraysEqualWithSorting(Array a, Array b, Boolean sort, Boolean checkArrayContent = false)
        {
            if ((a == null && b != null && b.Length != 0) || (a != null && b == null && a.Length != 0))
                return false;
            else if (a == null && (b == null || b.Length == 0))
                return true;
            else if (b == null && a.Length == 0)
                return true;
            else if (a.Length != b.Length)
                return false;
            else
            {
                // Sorting depends on a's element type implementing IComparable and uses copies, so
                // the caller's arrays are not reordered; with it, [2,1] equals [1,2].
                if (sort && typeof(IComparable).IsAssignableFrom(a.GetType().GetElementType()))
                {
                    var aTemp = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    // bTemp takes a's element type, so b's elements must be storable in it or
                    // Array.Copy throws.
                    var bTemp = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    Array.Copy(a, aTemp, a.Length);
                    Array.Copy(b, bTemp, a.Length);
                    Array.Sort(aTemp);
                    Array.Sort(bTemp);
                    a = aTemp;
                    b = bTemp;
                }

                // Values are compared by position only inside this branch; nested arrays recurse
                // through AreElementsEqual without sorting, even when the outer call sorted.
                if (checkArrayContent)
                {
                    for (int i = 0; i < a.Length; i++)
                    {
                        if (!AreElementsEqual(a.GetValue(i), b.GetValue(i), true))
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Two arrays are compared by content only when checkArrayContent is set; otherwise
        /// object.Equals applies, which for two distinct arrays with the same contents gives false.
        /// </summary>
        public static Boolean AreElementsEqual(Object a, Object b, Boolean checkArrayContent = true)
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
            return StartsWith(list, value, (first, second) => object.Equals(first, second));
        }

        /// <summary>
        /// A null list never starts with anything, a null or empty value is a prefix of any
        /// non-null list, and [1,2,3] starts with [1,2].
        /// </summary>
        public static Boolean StartsWith<T>(this IEnumerable<T> list, IEnumerable<T> value, Func<T, T, Boolean> equal)
        {
            if (list == null)
            {
                return false;
            }

            if (value == null)
            {
                return true;
            }
            var enumList = list.GetEnumerator();
            var enumValue = value.GetEnumerator();
            bool mvList, mvValue;
            while ((mvList = enumList.MoveNext()) & (mvValue = enumValue.MoveNext()))
            {
                if (!equal(enumList.Current, enumValue.Current))
                    return false;
            }
            // Only the case where list ran out while value still had elements fails the prefix
            // test.
            if (!mvList && mvValue)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Arrays give their element type; otherwise the first closed IList&lt;&gt; among the type
        /// and its interfaces supplies T, so List&lt;string&gt; gives string. A type with no
        /// IList&lt;&gt; such as IEnumerable&lt;int&gt; throws InvalidOperationException.
        /// </summary>
        public static Type GetListElementType(Type type)
        {
            if (type.IsArray)
                return type.GetElementType();

            // The type itself is included because GetInterfaces on an interface such as IList<int>
            // does not return that interface.
            foreach (var internalType in new[] { type }.Concat(type.GetInterfaces()))
            {
                if (!internalType.IsGenericType)
                {
                    continue;
                }
                Type generic = internalType.GetGenericTypeDefinition();
                if (generic == typeof(IList<>))
                    return internalType.GetGenericArguments()[0];
            }
            throw new InvalidOperationException("Could not find any list definition for the specified type.");
        }

        /// <summary>
        /// Flattens lazily in order, skipping null inner arrays; a null outer sequence yields
        /// nothing, and because this is an iterator that check runs only on the first enumeration.
        /// </summary>
        public static IEnumerable<T> ExpandLists<T>(this IEnumerable<T[]> lists)
        {
            if (lists == null)
                yield break ;

            foreach (var list in lists)
            {
                if (list == null)
                    continue ;
                foreach (var item in list)
                {
                    yield return item;
                }
            }
        }

        public static IEnumerable<T> ExpandLists<T>(this IEnumerable<IEnumerable<T>> lists)
        {
            if (lists == null)
                yield break;

            foreach (var list in lists)
            {
                if (list == null)
                    continue;
                foreach (var item in list)
                {
                    yield return item;
                }
            }
        }
        /// <summary>
        /// Returns a new single-dimensional array one longer, with the same element type: [a,b,c]
        /// with index 1 and x gives [a,x,b,c]. index must be from 0 to source.Length, where the top
        /// value appends, and item must fit the element type or SetValue throws.
        /// </summary>
        public static Array InsertItem(Array source, int index, object item)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            var result = Array.CreateInstance(source.GetType().GetElementType(), source.Length + 1);
            if (index > 0)
                Array.Copy(source, 0, result, 0, index);
            result.SetValue(item, index);
            if (index < source.Length)
                Array.Copy(source, index, result, index + 1, source.Length - index);
            return result;
        }
        /// <summary>
        /// A null or empty str, or an empty list of values, returns false; matching uses
        /// string.Contains, which is ordinal and case-sensitive.
        /// </summary>
        public static bool ContainsAny(this string str, params string[] values)
        {
            if (!string.IsNullOrEmpty(str) && values.Length > 0)
            {
                foreach (string current in values)
                {
                    if (str.Contains(current))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A null sub is always contained, while a non-null sub is never contained in a null super.
        /// Containment ignores how often an element repeats: super [1,2,3] contains sub [3,3].
        /// </summary>
        public static Boolean IsSuperSetOf(Array @super, Array sub)
        {
            if ((super == null && sub == null) || (super != null && sub == null))
                return true;
            else if (super == null && sub != null)
                return false;
            else if (super.Length < sub.Length)
                return false;

            // Each element of sub is searched for linearly in super, with nested arrays compared
            // by content.
            for (int i = 0; i < sub.Length; i++)
            {
                bool found = false;
                var temp = sub.GetValue(i);
                for (int j = 0; j < super.Length; j++)
                {
                    if (AreElementsEqual(temp, super.GetValue(j), true))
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
    }
}
