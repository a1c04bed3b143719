/*
 * Keeps the twenty most recently set key/value pairs in fixed fields and finds a key by scanning
 * them, newest first. Set pushes every entry one slot down and writes the new pair into data1, so
 * the entry in data20 is dropped and filled slots run unbroken from data1. Get relies on that and
 * stops at the first empty slot. A key that was never set, or has been pushed out, gives
 * default(T1), which cannot be told apart from a stored default value.
 */
using System;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Each slot holds one Tuple, so a slot's key and value are always replaced together.
    /// </summary>
    public class FastAccessDataCache<T, T1>
    {
        private Tuple<T, T1> data1;
        private Tuple<T, T1> data2;
        private Tuple<T, T1> data3;
        private Tuple<T, T1> data4;
        private Tuple<T, T1> data5;
        private Tuple<T, T1> data6;
        private Tuple<T, T1> data7;
        private Tuple<T, T1> data8;
        private Tuple<T, T1> data9;
        private Tuple<T, T1> data10;
        private Tuple<T, T1> data11;
        private Tuple<T, T1> data12;
        private Tuple<T, T1> data13;
        private Tuple<T, T1> data14;
        private Tuple<T, T1> data15;
        private Tuple<T, T1> data16;
        private Tuple<T, T1> data17;
        private Tuple<T, T1> data18;
        private Tuple<T, T1> data19;
        private Tuple<T, T1> data20;

        /// <summary>
        /// Returns the value of the first matching slot from data1 onward, which is the most recent
        /// Set when a key was set more than once.
        /// </summary>
        public T1 Get(T key)
        {
            Tuple<T, T1> d1 = this.data1;
            // A null slot means every later slot is null too, because Set only fills from data1
            // downward.
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data2;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data3;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data4;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data5;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data6;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data7;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data8;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data9;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data10;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data11;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data12;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data13;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data14;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data15;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data16;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data17;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data18;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data19;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            d1 = this.data20;
            if (d1 == null) return default(T1);
            if (this.IsMatch(d1, key)) return d1.Item2;

            return default(T1);
        }

        /// <summary>
        /// Does not check for an existing entry with the same key: setting "x" twice uses two
        /// slots, and the older one stays until it is pushed out. After 21 Sets the first pair set
        /// is gone.
        /// </summary>
        public void Set(T key, T1 value)
        {
            // Shifting runs from the last slot upward so each slot is copied before it is
            // overwritten; the opposite order would copy data1 into every slot.
            this.data20 = this.data19;
            this.data19 = this.data18;
            this.data18 = this.data17;
            this.data17 = this.data16;
            this.data16 = this.data15;
            this.data15 = this.data14;
            this.data14 = this.data13;
            this.data13 = this.data12;
            this.data12 = this.data11;
            this.data11 = this.data10;
            this.data10 = this.data9;
            this.data9 = this.data8;
            this.data8 = this.data7;
            this.data7 = this.data6;
            this.data6 = this.data5;
            this.data5 = this.data4;
            this.data4 = this.data3;
            this.data3 = this.data2;
            this.data2 = this.data1;
            this.data1 = new Tuple<T, T1>(key, value);
        }

        /// <summary>
        /// Compares hash codes first and calls Equals only when they agree, so a key type whose
        /// GetHashCode disagrees with Equals would miss matches.
        /// </summary>
        private bool IsMatch(Tuple<T, T1> item, T key)
        {
            if (item == null)
            {
                return false;
            }

            if (item.Item1.GetHashCode() != key.GetHashCode())
            {
                return false;
            }

            return item.Item1.Equals(key);
        }
    }
}
