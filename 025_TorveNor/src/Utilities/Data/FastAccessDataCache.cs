/*
 * Keeps the twenty most recently set key/value pairs in fixed fields and looks values up by key,
 * newest first. Set shifts every slot down by one and puts the new pair in data1, so whatever was
 * in data20 drops off. Get scans from data1 and stops at the first empty slot, because slots fill
 * from the top with no gaps. A miss returns default(T1), which cannot be told apart from a cached
 * default value.
 */
using System;

namespace TorveNor.Utilities.Data {
    public class FastAccessDataCache<T,T1>
    {

        /// <summary>
        /// data1 holds the newest pair and data20 the oldest. A null slot means no pair has reached
        /// that position yet, and every slot after it is null too.
        /// </summary>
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

        
        public T1 Get(T key)
        {    
            // Stopping at the first null is correct because Set fills data1 first and only ever
            // shifts downward, so no empty slot can come before a filled one.
            var n = data1;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data2;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data3;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data4;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data5;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data6;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data7;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data8;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data9;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data10;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data11;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data12;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data13;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data14;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data15;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data16;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data17;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data18;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data19;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

            n = data20;
            if (n == null)
                return default(T1);
            if (IsMatch(n, key))
                return n.Item2;

     
            return default(T1);
        }

        /// <summary>
        /// Set does not look for an existing key. Setting the same key twice keeps both pairs, and
        /// Get returns the newer one because it sits higher. After 21 calls, the pair from the
        /// first call is gone.
        /// </summary>
        public void Set(T key, T1 value)
        {
            // Slots are shifted from the bottom up so that each one is copied before it is
            // overwritten.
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

        private bool IsMatch(Tuple<T, T1> item, T key){
            if(item == null)
                return false;

            // Comparing hash codes first rejects most keys before calling Equals. This relies on
            // equal keys having equal hash codes.
            return item.Item1.GetHashCode() == key.GetHashCode() && item.Item1.Equals(key);
        }


    }
}
