/*
 * Provides flow steps that keep named lists of values in a configurable cache, with steps to
 * append an item, read a list back and clear entries. The shared base holds the cache instance
 * name, cache type and element type name. It fetches the cache per call through GetCache, which
 * installs a fill processor that wraps raw arrays into FlowListData. FlowListData stores the list
 * as an ArrayList and persists it as an array of DataPair values. Changing TypeName raises change
 * notices for the derived input and outcome descriptions so the designer can refresh them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using TorveNor.Data.Caching.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Data.Caching;
using TorveNor.Data.Caching.Interface;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [ValidationRules]
    public abstract class BaseFlowListStep : ISyncStep, IDataConsumer, INotifyPropertyChanged
    {
        protected BaseFlowListStep()
        {
            
        }
        [WritableValue]
        private string cacheName;

        /// <summary>
        /// Together with CacheTypeName, picks which cache CacheFactory returns. Both must be
        /// non-empty under the validation rule.
        /// </summary>
        [EmptyStringRule]
        [PropertyClassification(0, "Cache Instance Name", new[] {"Cache Setup"})]
        public string CacheName
        {
            get { return cacheName; }
            set { cacheName = value; }
        }

        [WritableValue]
        private string cacheTypeName;

        [PickCacheConfigEditor]
        [EmptyStringRule]
        [PropertyClassification(1, "Cache Type Name", new []{"Cache Setup"})]
        public string CacheTypeName
        {
            get { return cacheTypeName; }
            set { cacheTypeName = value; }
        }

        /// <summary>
        /// Defaults to System.String. It sets the declared type of added values and of the returned
        /// Values array.
        /// </summary>
        [WritableValue] private string typeName = typeof (string).FullName;

        [EmptyStringRule]
        [TypePickerEditor]
        [PropertyClassification(2, "Type Name", new []{"Cache Setup"})]
        public string TypeName
        {
            get { return typeName; }
            // Input and outcome shapes are computed from TypeName, so listeners are told all three
            // changed.
            set 
            {
                typeName = value;
                OnPropertyChanged("TypeName");
                OnPropertyChanged("OutcomeScenarios");
                OnPropertyChanged("InputData");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Converts raw values entering the cache into FlowListData. A null value passes through
        /// unchanged. An array of, say, three items becomes a list holding those three. Anything
        /// else throws a LoggedException.
        /// </summary>
        private class MakeArrayHolderCacheFillProcessor : ICacheFillProcessor
        {
            public object ProcessValue(object value)
            {
                if (value == null)
                {
                    return value;
                }
                else
                {
                    if (!value.GetType().IsArray)
                    {
                        throw new LoggedException("Value must be an array");
                    }
                    FlowListData retVal = new FlowListData();
                    foreach (Object o in value as Array)
                    {
                        retVal.ValueList.Add(o);
                    }
                    return retVal;
                }
            }
        }

        /// <summary>
        /// Looks up the cache on every call rather than keeping it. A fill processor already set on
        /// the cache is left in place.
        /// </summary>
        protected ICache<FlowListData> GetCache()
        {
            var cache = CacheFactory.Get<FlowListData>(CacheTypeName, CacheName, true);
            if (cache.CacheFillProcessor == null)
            {
                cache.CacheFillProcessor = new MakeArrayHolderCacheFillProcessor();
            }
            return cache;
        }
        
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// Each subclass computes its outcomes and inputs, usually from TypeName.
        /// </summary>
        public abstract TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] OutcomeScenarios { get; }

        public abstract ResultData Run(StepStartData data);

        public abstract TorveNor.Design.Flow.Mapping.DataDescription[] InputData { get; }
    }

    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|list.svg")]
    [AutoRegisterStep("[List] Add Item", new[] { "System", "Caching"})]
    public class AddToListInCache : BaseFlowListStep
    {
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new[] {new OutcomeScenarioData("Done")};
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                // If TypeName is empty or resolves to no type, only Key is offered. Otherwise a
                // Value input of the resolved type is added.
                if (String.IsNullOrEmpty(TypeName) || TypeUtilities.FindTypeByFullName(TypeName, true) == null)
                {
                    return new[] {new DataDescription(typeof (string), "Key")};
                }
                else
                {
                    return new[] {new DataDescription(typeof(string), "Key"), new DataDescription(TypeUtilities.FindTypeByFullName(TypeName, true), "Value")};
                }
            }
        }

        public override ResultData Run(StepStartData data)
        {
            // A missing key starts a new list holding just this value.
            if (GetCache().Get(data["Key"] as string) == null)
            {
                GetCache().Put(data["Key"] as string, new FlowListData() { Values = new Object[] { data["Value"] } });
            }
            else
            {
                // An existing list is extended in place through ValueList on the object Get
                // returned. No Put follows.
                GetCache().Get((data["Key"] as string)).ValueList.Add(data["Value"]);
            }
            return new ResultData("Done");
        }
    }

    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|list.svg")]
    [AutoRegisterStep("[List] Get From Cache", new[] { "System", "Caching" })]
    public class GetListFromCache : BaseFlowListStep
    {
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Values is described as object when TypeName does not resolve, and as the
                // resolved type otherwise.
                if (String.IsNullOrEmpty(TypeName) || TypeUtilities.FindTypeByFullName(TypeName, true) == null)
                {
                    return new[] { new OutcomeScenarioData("Done", new DataDescription(typeof(object), "Values", true)) };
                }
                else
                {
                    return new[] { new OutcomeScenarioData("Done", new DataDescription(TypeUtilities.FindTypeByFullName(TypeName, true), "Values", true)) };
                }
            }
        }

        public override ResultData Run(StepStartData data)
        {
            // A missing key gives a Done result with no Values pair.
            FlowListData list = GetCache().Get(data["Key"] as string);
            if (list == null)
            {
                return new ResultData("Done");
            }
            else
            {
                // ArrayList.ToArray(Type) copies the items into a new array of the element type.
                // It throws InvalidCastException if any stored item is not of that type.
                return new ResultData("Done", new []{new DataPair("Values", list.ValueList.ToArray(TypeUtilities.FindTypeByFullName(TypeName, true)))});
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                return new[] { new DataDescription(typeof(string), "Key") };
            }
        }
    }

    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|list.svg")]
    [AutoRegisterStep("[List] Clear From Cache", new[] { "System", "Caching" })]
    public class ClearListInCache : BaseFlowListStep
    {
        [WritableValue]
        private bool clearByKey;

        // Switching this changes whether a Key input exists, so the InputData change is announced
        // too.
        [PropertyClassification(3, "Clear By Key", new[] {"Cache Setup"})]
        public bool ClearByKey
        {
            get { return clearByKey; }
            set 
            {
                clearByKey = value;
                OnPropertyChanged("ClearByKey");
                OnPropertyChanged("InputData");
            }
        }


        public override DataDescription[] InputData
        {
            get 
            {
                // Reads the field, not the property. The result is the same because the property
                // has no extra logic.
                if (clearByKey)
                {
                    return new []{new DataDescription(typeof(string), "Key")};
                }
                else
                {
                    return new DataDescription[0];
                }
            }
        }

        private String GetKey(StepStartData data)
        {
            return data.Data["Key"] as string;
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new[] {new OutcomeScenarioData("Done")};
            }
        }

        public override ResultData Run(StepStartData data)
        {
            // By key, only that entry goes. Otherwise RemoveAll empties the whole cache instance
            // named by CacheName and CacheTypeName.
            if (clearByKey)
            {
                GetCache().Remove(GetKey(data));
            }
            else
            {
                GetCache().RemoveAll();
            }
            return new ResultData("Done");
        }
    }

    [Writable]
    public class FlowListData : IWritable
    {
        /// <summary>
        /// Never null: the setter replaces a null array with an empty list.
        /// </summary>
        private System.Collections.ArrayList values = new System.Collections.ArrayList();
        public Object[] Values
        {
            // ToArray returns a new array, so changes to it do not reach the stored list.
            get { return values.ToArray(); }
            set 
            {
                if (value == null)
                {
                    values = new System.Collections.ArrayList();
                }
                else
                {
                    // Copies the given items into a new ArrayList, so the caller's array is not
                    // shared.
                    values = new System.Collections.ArrayList(value);
                }
            }
        }

        /// <summary>
        /// Exposes the live list so steps can append without replacing it.
        /// </summary>
        internal System.Collections.ArrayList ValueList
        {
            get { return values; }
        }
        public void Read(ReadStream stream)
        {
            // If nothing is stored under "values", the list stays as it was, empty for a new
            // instance.
            var storedObject = stream.GetValue<DataPair[]>("values");
            if (storedObject != null)
            {
                Values = storedObject.Select(fs => fs.OutputValue).ToArray();
            }
        }

        public void Save(WriteStream stream)
        {
            // Each item is wrapped in a DataPair named "v", and Read takes back only the values.
            stream.Add("values", Values.Select(v => new DataPair("v", v)).ToArray());
        }
    }
}
