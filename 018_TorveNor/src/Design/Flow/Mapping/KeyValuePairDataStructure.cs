/*
 * Holds a string key and an arbitrary value, with equality and hashing based on the key alone, so
 * pairs with the same key but different values are equal. Reading Value unwraps an
 * AbstractDataReference through its GetValue, while GetValueWithoutPreprocessing returns the
 * stored object as it is.
 */
using System;

namespace TorveNor.Design.Flow.Mapping
{
    public class KeyValuePairDataStructure 
    {
        private string _key;
        private object _value;

        public override int GetHashCode()
        {
            if (_key != null)
                return _key.GetHashCode();
            else
                return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj is KeyValuePairDataStructure)
            {
                // String == is an ordinal, case-sensitive comparison. Objects of any other type
                // fall back to base.Equals.
                return this.Key == ((KeyValuePairDataStructure)obj).Key;
            }
            else
                return base.Equals(obj);
        }
        public KeyValuePairDataStructure()
        {

        }


        public KeyValuePairDataStructure(string key, object value)
        {
            _key = key;
            _value = value;
        }
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public object Value
        {
            get
            {
                // The unwrap runs on every read, so a data reference is resolved each time Value
                // is read.
                return ProcessAsDataReference(_value);
            }
            set { _value = value; }
        }

        public object GetValueWithoutPreprocessing()
        {
            return _value;
        }

        private object ProcessAsDataReference(object value)
        {
            if (value == null || !(value is AbstractDataReference))
                return value;
            return (value as AbstractDataReference).GetValue();
        }
        
        /// <summary>
        /// Stores val without unwrapping it, so a data reference is kept as the reference itself.
        /// </summary>
        public void SetValue(object val) { this.Value = val; }
    }
}
