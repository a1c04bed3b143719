using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities
{
    #nullable enable

    /// <summary>
    /// One change between two sequences; an index of -1 means the item is absent from that side.
    /// </summary>
    public sealed class Difference<T> {

        public T? First { get; private set; }
        public int FirstIndex { get; private set; }

        public T? Second { get; private set; }
        public int SecondIndex { get; private set; }

        public DifferenceType Type { get; private set; }

        internal Difference(T? first, int firstIndex, T? second, int secondIndex, DifferenceType type) {
            this.First = first;
            this.FirstIndex = firstIndex;
            this.Second = second;
            this.SecondIndex = secondIndex;
            this.Type = type;
        }
    }

    /// <summary>
    /// Helpers for comparing, searching and rebuilding arrays and sequences; most treat null input
    /// as empty rather than throwing.
    /// </summary>
    public static class ArrayUtilities
    {
        public static IEnumerable<Difference<T>> GetDifferences<T>(IEnumerable<T> first, IEnumerable<T> second)
        {
            // With no change test, matched items are never reported as Modified or MovedModified.
            return GetDifferences(first, second, (T a, T b) => object.Equals(a, b), (T a, T b) => false);
        }

        public static IEnumerable<Difference<T>> GetDifferences<T>(IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> equal) {
            return GetDifferences(first, second, equal, (T a, T b) => false);
        }

        ///<summary>
        /// Returns the list of changes that turn first into second
        ///</summary>
        public static IEnumerable<Difference<T>> GetDifferences<T>(IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> same, Func<T, T, bool> changed) {
            // Index is the item's position in first here and its position in second in the second
            // pass.
            int index = 0;

            //removes
            List<Difference<T>> removedItems = new List<Difference<T>>();
            // Each item of first is searched linearly in second, so the whole diff costs about
            // first.Count times second.Count comparisons; both sequences are enumerated several
            // times and must be re-readable.
            foreach (T item in first) {
                T targetItem;
                // Duplicates always match the first equal item in second, so two equal items in
                // first never count as removed while one copy remains.
                int targetIndex = IndexOf(second, item, same, out targetItem);

                if (targetIndex == -1) {
                    removedItems.Add(new Difference<T>(item, index, targetItem, -1, Utilities.DifferenceType.Removed));
                }

                index++;
            }
            ///Also the order of event is important for some scenarios
            for (int i = removedItems.Count - 1; i >= 0; i--) {
                yield return removedItems[i];
            }

            index = 0;

            //adds & moves
            List<Difference<T>> addedItems = new List<Difference<T>>();
            Stack<Difference<T>> movedItems = new Stack<Difference<T>>();
            foreach (T item in second) {
                T sourceItem;
                // Source indexes are positions in the original first, not in first after the
                // removals above.
                int sourceIndex = IndexOf(first, item, same, out sourceItem);

                if (sourceIndex == -1) {
                    addedItems.Add(new Difference<T>(sourceItem, -1, item, index, Utilities.DifferenceType.Added));
                }
                else if (sourceIndex != index) {
                    Difference<T> diff = new Difference<T>(
                        sourceItem,
                        sourceIndex,
                        item,
                        index,
                        changed(sourceItem, item) ? Utilities.DifferenceType.MovedModified : Utilities.DifferenceType.Moved
                    );

                    // Moves toward a lower index come out at once in order of target index; moves
                    // toward a higher index are held back and come out in reverse after them.
                    if (sourceIndex > index) {
                        yield return diff;
                    }
                    else {
                        movedItems.Push(diff);
                    }
                }
                else if (changed(sourceItem, item)) {
                    yield return new Difference<T>(sourceItem, sourceIndex, item, index, Utilities.DifferenceType.Modified);
                }

                index++;
            }
            ///backward moves (the stack) come after the forward moves, followed by adds
            while (movedItems.Count > 0) yield return movedItems.Pop();
            foreach (Difference<T> diff in addedItems) yield return diff;
        }

        /// <summary>
        /// Returns the position of the first value matching element, or -1 with foundElement set to
        /// default when none matches.
        /// </summary>
        public static int IndexOf<T>(IEnumerable<T> list, T element, Func<T, T, bool> equal, out T foundElement) {
            int index = 0;
            foreach (T value in list) {
                // The stored value is passed first and the searched element second, which matters
                // for a comparer that is not symmetric.
                if (equal(value,element)) {
                    foundElement = value;
                    return index;
                }
                index++;
            }

            foundElement = default!;
            return -1;
        }

        /// <summary>
        /// Cache of element type to its single-dimension array type, shared by all callers.
        /// </summary>
        static Dictionary<Type, Type> types = new Dictionary<Type,Type>();
		/// <summary>
		/// Gets an array type from the type provided. ex: int -> int[]
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static Type GetArrayTypeFromType(Type type)
		{
			lock(types)
			{
				// Checked inside the lock so two threads asking for the same type do not
				// both call Add, which would throw on the duplicate key.
				if(types.ContainsKey(type)) return types[type];
				else
				{
                    Type t = type.MakeArrayType();
					types.Add(type,t);
					return t;
				}
			}            
		}

        /// <summary>
        /// Clones all the array items
        /// </summary>
        /// <typeparam name="T"> The type of the array</typeparam>
        /// <param name="array">The array</param>
        /// <returns>The cloned array.</returns>
        public static T[] Clone<T>(T[] array) where T:ICloneableData
        {
            // Null entries stay null in the same slot, so the result always has the same length as
            // the input.
            List<T> list = new List<T>();
            foreach (T item in array)
            {
                object checkVal = item;
                // The value is boxed before the comparison so default(T) can be tested without
                // requiring T to be a class or a struct.
                if (object.Equals(checkVal, default(T)))
                {
                    list.Add(default(T)!);
                    continue;
                }
                list.Add((T)item.CloneData());
            }
            return list.ToArray();
        }

        /// <summary>
        /// Returns true if the two arrays contain the same items, although the ordering does not have to be the same.
        /// Basically it checks if one array is a permutation of the other array.
        /// </summary>
        /// <param name="array1">1st array</param>
        /// <param name="array2">2nd array</param>
        /// <returns>true if arrays contain the same items, false otherwise</returns>
        public static bool ArraysMatch(object[] array1, object[] array2)
        {
            // If both arrays are null we will consider them as matching
            if (array1 == null && array2 == null)
                return true;
            if (array1 == null || array2 == null)
                return false;
            // If the lengths don't match, then there is no match
            if (array1.Length != array2.Length)
                return false;

            // Create copies of the arrays
            object[] array1Sorted = (object[])array1.Clone();
            object[] array2Sorted = (object[])array2.Clone();

            // Sort the copies
            Array.Sort(array1Sorted);
            Array.Sort(array2Sorted);

            // Compare the sorted copies
            for (int counter = 0; counter < array1Sorted.Length; counter++)
            {
                if (!array1Sorted[counter].Equals(array2Sorted[counter]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true if the two arrays both start with the same sequence of elements
        /// </summary>
        /// <param name="array1"></param>
        /// <param name="array2"></param>
        /// <returns></returns>
        public static bool ArraysStartSame(object[] array1, object[] array2)
        {
            // If either array is null, then there's no match
            if (array1 == null || array2 == null)
                return false;
            // Loop over the minimum number of items in either array
            int minimumLength = Math.Min(array1.Length, array2.Length);
            // Only the shorter length is compared, so an empty array starts the same as any array;
            // elements must not be null.
            for (int counter = 0; counter < minimumLength; counter++)
            {
                if (!array1[counter].Equals(array2[counter]))
                    return false;
            }
            return true;
        }

        public static T[] CleanNulls<T>(Array array)
        {
            List<T> list = new List<T>();

            if(array != null)
            {
                foreach(T item in array)
                {
                    // For value types the null test never matches, so every element is kept.
                    if(item != null) list.Add(item);
                }
            }

            return list.ToArray();
        }

        //strips empty strings and nulls
        public static string[] CleanEmptyAndNull(string[] array)
        {
            List<string> list = new List<string>();

            if (array != null)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    string val = array[i];
                    // Example: {"a", null, "", "b"} gives {"a", "b"}; whitespace-only strings are
                    // kept.
                    if (val != null && val != null && val.Length != 0)
                    {
                        list.Add(val);
                    }
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Returns true if the array is null or has no contents
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static bool IsEmpty(Array? arr)
        {
            return arr == null || arr.Length == 0;
        }

        /// <summary>
        /// Returns true if the array has contents (length > 0). False if the array is null or empty.
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static bool IsNotEmpty(Array? array) {
            return array != null && array.Length > 0;
        }

        /// <summary>
        /// Returns true if there are any duplicates in the array,
        /// false if there isn't.
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static bool HasDuplicates(Array array)
        {
            bool retVal = false;

            List<object> elements = new List<object>();
            foreach (Object element in array)
            {
                elements.Add(element);
            }

            // Sorting puts equal elements next to each other, so only neighbours need comparing;
            // elements must be mutually comparable.
            elements.Sort();

            for (int i = 1; i < elements.Count; i++)
            {
                if (elements[i].Equals(elements[i - 1]))
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        public static bool AreEqual<T>(IEnumerable<T>? a, IEnumerable<T>? b) {
            return AreEqual(a, b, (first, second) => object.Equals(first, second));
        }

        public static bool AreEqual<T>(IEnumerable<T>? a, IEnumerable<T>? b, Func<T, T, bool> equal)
        {
            // Two nulls are equal and one null is never equal to a non-null sequence.
            if ((a != null && b == null) || (a == null && b != null)) return false;
            else if (a == null && b == null) return true;

            IEnumerator<T> enumA = a!.GetEnumerator();
            IEnumerator<T> enumB = b!.GetEnumerator();

            bool hasMoreA;
            bool hasMoreB;
            // The non-short-circuit & advances both enumerators each round, so after the loop both
            // flags reflect whether that side still had an item. With && the second side would not
            // be advanced once the first ended, and a longer second sequence could look equal.
            while ((hasMoreA = enumA.MoveNext()) & (hasMoreB = enumB.MoveNext())) {
                if (!equal(enumA.Current, enumB.Current)) return false;
            }

            //either one had at least one more entry
            if ((hasMoreA != hasMoreB) && (hasMoreA || hasMoreB)) return false;

            return true;
        }

        /// <summary>
        /// Without checkArrayContent only null state and length are compared.
        /// </summary>
        public static bool AreArraysEqual(Array a, Array b, bool checkArrayContent = false)
        {
            return AreArraysEqualWithSorting(a, b, false, checkArrayContent);
        }

        public static bool AreArraysEqualWithSorting(Array? a, Array? b, bool sort, bool checkArrayContent = false)
        {
            if (a != null && b == null && a.Length != 0) {
                return false;
            }
            else if (a == null && b != null && b.Length != 0) {
                return false;
            }
            else if (a == null && b == null) {
                return true;
            }

            if (a == null && (b == null || b.Length == 0)) {
                return true;
            }
            else if (b == null && a!.Length == 0) {
                return true;
            }
            else if (a!.Length != b!.Length) {
                return false;
            }

            // Sorting happens only on copies and only when the element type is IComparable, so
            // element order is ignored only for such types.
            if(sort && typeof(IComparable).IsAssignableFrom(a.GetType().GetElementType())) {
                Array newA = Array.CreateInstance(a.GetType().GetElementType()!, a.Length);
                Array newB = Array.CreateInstance(a.GetType().GetElementType()!, a.Length);
                Array.Copy(a, newA, a.Length);
                Array.Copy(b, newB, a.Length);
                Array.Sort(newA);
                Array.Sort(newB);
                a = newA;
                b = newB;
            }

            if (checkArrayContent)
            {
                // Nested arrays are compared element by element through AreElementsEqual rather
                // than by reference.
                for (int i = 0; i < a.Length; i++)
                {
                    if (!AreElementsEqual(a.GetValue(i),b.GetValue(i))) { 
                        return false;
                    }
                }
            }
            return true;
        }

        public static bool AreElementsEqual(object? a, object? b, bool checkArrayContent = true)
        {
            // Two arrays are compared by content in order, which recurses through nested arrays;
            // anything else uses Object.Equals.
            if (checkArrayContent && a is Array && b is Array)
            {
                if (!ArrayUtilities.AreArraysEqual((Array)a, (Array)b,true))
                {
                    return false;
                }
            }
            else
            {
                if (!Object.Equals(a, b))
                    return false;
            }
            return true;
        }

        public static bool StartsWith<T> (this IEnumerable<T> list, IEnumerable<T>? value) {
            return list.StartsWith(value, (first, second) => object.Equals(first, second));
        }

        public static bool StartsWith<T> (this IEnumerable<T> list, IEnumerable<T>? value, Func<T, T, bool> equal) {
            if (list == null) return false;
            // A null prefix counts as a prefix of any non-null list.
            if (value == null) return true;

            IEnumerator<T> listEnum = list.GetEnumerator();
            IEnumerator<T> valueEnum = value.GetEnumerator();

            bool hasMoreValue;
            bool hasMoreList;
            // The non-short-circuit & advances both enumerators so the flags after the loop can
            // tell which side ran out first.
            while ((hasMoreList = listEnum.MoveNext()) & (hasMoreValue = valueEnum.MoveNext())) {
                if (!equal(listEnum.Current, valueEnum.Current)) return false;
            }

            //the list has less items than the value
            if (hasMoreList == false && hasMoreValue == true) return false;

            return true;
        }

        public static Type GetListElementType(Type type)
        {
            // For non-array types only generic IList<> interfaces are looked at; the first match
            // found gives the element type.
            if (type.IsArray) return type.GetElementType()!;
            else
            {
                Type[] types  = type.GetInterfaces();
                foreach (Type interfaceType in new[] { type }.Concat(types))
                {
                    if (!interfaceType.IsGenericType)
                    {
                        continue;
                    }

                    Type definition = interfaceType.GetGenericTypeDefinition();
                    if (definition == typeof(IList<>)) return interfaceType.GetGenericArguments()[0];
                }
                // Reached for types such as a bare IEnumerable<T> that do not implement IList<>.
                throw new InvalidOperationException("Could not find any list definition for the specified type.");
            }
        }

        /// <summary>
        /// Expands a list of lists into just a list without the lists (i.e [[1],[2],[3]] -> [1,2,3] )
        /// that is: Iterates each given list adding elements individually to the result list.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lists"></param>
        /// <returns></returns>
        public static IEnumerable<T> ExpandLists<T>(this IEnumerable<T[]>? lists)
        {
            // A null outer sequence yields nothing, and null inner arrays are skipped instead of
            // throwing.
            if(lists == null) {
                yield break;
            }

            foreach (T[] list in lists!)
            {
                if(list == null) {
                    continue;
                }

                foreach (T element in list)
                {
                    yield return element;
                }
            }
        }

        /// <summary>
        /// Expands a list of lists into just a list without the lists (i.e [[1],[2],[3]] -> [1,2,3] )
        /// that is: Iterates each given list adding elements individually to the result list.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lists"></param>
        /// <returns></returns>
        public static IEnumerable<T> ExpandLists<T>(this IEnumerable<IEnumerable<T>>? lists)
        {
            if (lists == null) {
                yield break;
            }

            foreach (IEnumerable<T> list in lists!)
            {
                if (list == null) {
                    continue;
                }

                foreach (T element in list)
                {
                    yield return element;
                }
            }
        }


        /// <summary>
        /// Inserts an item into an array. Note that this is basically just creating a new array with one more position and copying the array around.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="index"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public static Array InsertItem(Array source, int index, object item)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            // First, create new array
            Array targetArray = Array.CreateInstance(source.GetType().GetElementType()!, source.Length + 1);
            // Index may range from 0 to source.Length; 0 inserts at the front and source.Length
            // appends at the end. Example: {a, b} with index 1 and x gives {a, x, b}.
            if (index > 0)
                Array.Copy(source, 0, targetArray, 0, index);
            targetArray.SetValue(item, index);
            if (index < source.Length)
				Array.Copy(source, index, targetArray, index+1, source.Length - index);
            return targetArray;
        }

        /// <summary>
        /// Keeps the first element of each group of equal selector results, in order of first
        /// appearance.
        /// </summary>
        public static IEnumerable<TSource> Distinct<TSource,TResult>(this IEnumerable<TSource> list, Func<TSource,TResult> selector) {
            return list
                .GroupBy(selector)
                .Select(group => group.First());
        }

        /// <summary>
        /// Removes a item at a certain index of an array
        /// </summary>
        /// <param name="source">Array</param>
        /// <param name="index">Index to remove</param>
        /// <returns>new array without the item</returns>
        public static Array RemoveItem(Array source, int index)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (index < 0)
                throw new ArgumentOutOfRangeException("index");
            if (index >= source.Length)
                throw new ArgumentOutOfRangeException("index");
            // The new array has the same element type as the source and is one shorter; the item
            // at index is the only one skipped.
            Array targetArray = Array.CreateInstance(source.GetType().GetElementType()!, source.Length - 1);
            for (int sourceCounter = 0; sourceCounter < source.Length; sourceCounter++)
            {
                if (sourceCounter < index)
                {
                    targetArray.SetValue(source.GetValue(sourceCounter), sourceCounter);
                }
                if (sourceCounter > index)
                {
                    targetArray.SetValue(source.GetValue(sourceCounter), sourceCounter - 1);
                }
            }
            return targetArray;
        }

        public static bool ContainsAny(this string str, params string[] values)
        {
            // A null or empty string never matches, even against an empty value.
            if (!String.IsNullOrEmpty(str) && values.Length > 0)
            {
                foreach (string value in values)
                {
                    if (str.Contains(value))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Is a Super set if every elment in sub is in super.
        /// </summary>
        /// <param name="super"></param>
        /// <param name="sub"></param>
        /// <returns></returns>
        public static bool IsSuperSetOf(Array? super, Array? sub)
        {
            // A null sub counts as contained in anything, including a null super.
            if ((super == null && sub == null) ||
                (super != null && sub == null))
            {
                return true;
            }
            else if (super == null && sub != null)
            {
                return false;
            }
            else if (super!.Length < sub!.Length)
            {
                return false;
            }

            for (int a = 0; a < sub.Length; a++)
            {
                bool found = false;
                object e = sub.GetValue(a)!;
                for (int b = 0; b < super.Length; b++)
                {
                    if (AreElementsEqual(e, super.GetValue(b)))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return true;
        }
	}
}
