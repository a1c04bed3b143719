/*
 * Holds named step inputs and outputs in a KeyValueDictionary and converts them to and from
 * DataPair arrays. Several constructors accept different pair shapes, and one merges two DataPair
 * arrays. Clone copies the entries, deep-copying values that implement ICloneableData, and records
 * in SkipClone whether any value needed that. Equals compares names first and then pairs, while
 * ProcessAddedData routes every added value through ProcessOutputValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Mapping
{
	/// <summary>
	/// Container of step inputs and outputs.
	/// </summary>
    [Writable]
    public class FlowStateData : KeyValueDictionary
    {
        #region public properties
        /// <summary>
        /// Names of the contained data.
        /// </summary>
        public string[] DataNames
        {
            get
            {
                // This returns a fresh array on each call, in the order the dictionary enumerates
                // its keys.
                return this.Keys.ToArray();
            }
        }
        #endregion

        public object ProcessOutputValue(object value)
        {
            return value;
        }

        /// <summary>
        /// The base ReadComplete has to finish before ProcessReadComplete runs.
        /// </summary>
        public override void ReadComplete()
        {
            base.ReadComplete();
            ProcessReadComplete();
        }

        private void ProcessReadComplete()
        {
         
        }

        public FlowStateData()
            : base()
        {
        }

        public FlowStateData(IDictionary<string, object> values) : base(values)
        {
        }

        public FlowStateData(params DataPair[] values) : base(values)
        {
        }

        /// <summary>
        /// Takes values first and then adds each pair of additionalValues whose name is not already
        /// held, so values win over additionalValues of the same name.
        /// </summary>
        public FlowStateData(DataPair[] values, DataPair[] additionalValues) : base(values)
        {
            if (additionalValues != null)
            {
                foreach (var item in additionalValues)
                {
                    // Null items are skipped, and names already held are kept. For example, values
                    // {A=1} with additionalValues {A=2, B=3} yields A=1, B=3.
                    if (item != null && !this.ContainsKey(item.Name))
                    {
                        this[item.Name] = item.OutputValue;
                    }
                }
            }
        }

        public FlowStateData(params KeyValuePair<string, object>[] values) : base(values)
        {
        }

        public FlowStateData(params KeyValuePairDataStructure[] values) : base(values)
        {
        }

        public FlowStateData(IList<KeyValuePairDataStructure> values) : base(values)
        {
        }

        /// <summary>
        /// Each entry becomes a new DataPair that carries only Name and OutputValue.
        /// </summary>
        public DataPair[] ToDataPairs()
        {
            return GetDataValues()
                .Select((dv) =>
                         {
                             var t = new DataPair();
                             t.Name = dv.Key;
                             t.OutputValue = dv.Value;
                             return t;
                         })
                .ToArray();
        }

        public bool ContainsValue(string name)
        {
            return this.ContainsKey(name);
        }

        public object Clone()
        {
            // When SkipClone is set, the copy is shallow and the new instance shares the same
            // value objects.
            if (this.SkipClone)
                return new FlowStateData(this.GetDataValues());

            var values = this.GetDataValues();
            var cloned = false;

            var list = new System.Collections.Generic.List<KeyValuePairDataStructure>();

            foreach (var v in values)
            {
                // Values are read through GetValueWithoutPreprocessing rather than through the
                // processed accessor.
                var value = v.GetValueWithoutPreprocessing();

                if (value != null)
                {
                    if (value is ICloneableData)
                    {
                        cloned = true;
                        list.Add(new KeyValuePairDataStructure(v.Key,  ((ICloneableData)value).CloneData()));
                        continue;
                    }
                    else if (value.GetType().IsArray && typeof(ICloneableData).IsAssignableFrom(value.GetType().GetElementType()))
                    {
                        cloned = true;
                        list.Add(new KeyValuePairDataStructure(v.Key, ArrayUtilities.Clone(value as ICloneableData[])));
                        continue;
                    }
                    else
                    {
                        list.Add(new KeyValuePairDataStructure(v.Key, value));
                        continue;
                    }
                }
                else
                {
                    list.Add(new KeyValuePairDataStructure(v.Key, value));
                    continue;
                }
             }
            var t = new FlowStateData(list.ToArray());
            // If no value needed deep copying, the result is marked SkipClone, so cloning it again
            // takes the shallow path. For example, {A="x", B=5} produces a clone with SkipClone
            // set to true.
            t.SkipClone = !cloned;
            return t;
        }

        public override bool Equals(object obj)
        {
            if (obj is FlowStateData)
            {
                FlowStateData rd = obj as FlowStateData;
                // Names are compared first. Each pair is then matched by name and checked with
                // DataPair.Equals, and any object that is not a FlowStateData falls back to the
                // base comparison.
                if (!ArrayUtilities.AreArraysEqual(rd.DataNames, this.DataNames, true))
                    return false;
                var rv = rd.ToDataPairs();
                foreach (var v in this.ToDataPairs())
                {
                    var v2 = rv.FirstOrDefault((rd2) => rd2.Name == v.Name);
                    if (v2 == null) return false;
                    if (!v.Equals(v2)) return false;
                }
                return true;

            }
            return base.Equals(obj);
        }

        protected override object ProcessAddedData(object value)
        {
            return ProcessOutputValue(value);
        }

        public override int GetHashCode()
        {
            // Every instance returns the same hash, so two instances that Equals treats as equal
            // always share a hash code.
            return ("FlowStateData").GetHashCode();
        }
    }
}
