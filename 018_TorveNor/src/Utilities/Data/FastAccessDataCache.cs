/*
 * A fixed twenty-entry, most-recent-first cache of key/value pairs kept in separate fields instead
 * of a collection. Set always pushes a new pair into the first slot and shifts the others down
 * one, dropping whatever was in the last slot. Get scans from the newest slot and returns the
 * first match. Because slots fill from the front, the first empty slot ends the scan.
 */
using System;

namespace TorveNor.Utilities.Data
{
    public class FastAccessDataCache<T, T1>
    {
        /// <summary>
        /// data1 holds the newest pair and data20 the oldest; all twenty start null.
        /// </summary>
        Tuple<T, T1> data1;
        Tuple<T, T1> data2;
        Tuple<T, T1> data3;
        Tuple<T, T1> data4;
        Tuple<T, T1> data5;
        Tuple<T, T1> data6;
        Tuple<T, T1> data7;
        Tuple<T, T1> data8;
        Tuple<T, T1> data9;
        Tuple<T, T1> data10;
        Tuple<T, T1> data11;
        Tuple<T, T1> data12;
        Tuple<T, T1> data13;
        Tuple<T, T1> data14;
        Tuple<T, T1> data15;
        Tuple<T, T1> data16;
        Tuple<T, T1> data17;
        Tuple<T, T1> data18;
        Tuple<T, T1> data19;
        Tuple<T, T1> data20;
        /// <summary>
        /// Returns default(T1) when no slot matches, so a stored default value and a miss look the
        /// same to callers. A null key throws NullReferenceException in IsMatch once a filled slot
        /// is reached.
        /// </summary>
        public T1 Get(T key)
        {
            var item = data1;
            // A null slot means no later slot is filled either, since Set only shifts pairs toward
            // data20, so the scan can stop here.
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data2;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data3;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data4;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data5;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data6;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data7;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data8;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data9;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data10;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data11;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data12;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data13;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data14;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data15;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data16;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data17;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data18;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data19;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            item = data20;
            if (item == null)
                return default(T1);
            if (IsMatch(item, key))
                return item.Item2;
            return default(T1);
        }
        /// <summary>
        /// There is no check for an existing key. Setting key K twice stores two pairs, and Get
        /// finds the newer one first. After 21 Set calls, the first pair has been shifted out of
        /// data20 and is gone.
        /// </summary>
        public void Set(T key, T1 value)
        {
            // Shifts run from the back so that each slot is copied before it is overwritten.
            data20 = data19;
            data19 = data18;
            data18 = data17;
            data17 = data16;
            data16 = data15;
            data15 = data14;
            data14 = data13;
            data13 = data12;
            data12 = data11;
            data11 = data10;
            data10 = data9;
            data9 = data8;
            data8 = data7;
            data7 = data6;
            data6 = data5;
            data5 = data4;
            data4 = data3;
            data3 = data2;
            data2 = data1;
            data1 = new Tuple<T, T1>(key, value);
        }
        /// <summary>
        /// Compares hash codes first as a quick reject, then confirms with Equals. A null stored
        /// key throws NullReferenceException.
        /// </summary>
        private bool IsMatch(Tuple<T, T1> item, T key)
        {
            if (item == null)
                return false;
            return item.Item1.GetHashCode() == key.GetHashCode() && item.Item1.Equals(key);
        }
    }
}
