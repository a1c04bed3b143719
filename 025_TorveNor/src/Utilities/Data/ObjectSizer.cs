using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.IO.Compression;
using System.Text;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Per-type sampling state handed to DataUtilities.InternalObjectSize. One instance is shared
    /// across the elements of a single enumerable.
    /// </summary>
    public class SampleSize
    {
        public long currentTotal;
        public int sampled;
        public List<long> samples = new List<long>();
    }
    /// <summary>
    /// Stores data about the size of an object.
    /// </summary>
    public class ObjectSizeData : IComparable
    {
        /// <summary>
        /// The type being sized
        /// </summary>
        private Type t;

        /// <summary>
        /// Instances of the type this is tracking.
        /// </summary>
        private int count = 0;
        /// <summary>
        /// The running total in bytes for this type.
        /// </summary>
        private long runningSize = 0;
        /// <summary>
        /// The largest instance of this object sized in bytes.
        /// </summary>
        private long largestObject = 0;

        /// <summary>
        /// Tracks the sizes of sub elements.
        /// </summary>
        private SyncDictionary<Type, ObjectSizeData> subElements = new SyncDictionary<Type, ObjectSizeData>();
        /// <summary>
        /// Tracks the sizes of sub elements.
        /// </summary>
        public SyncDictionary<Type, ObjectSizeData> SubElements
        {
            get { return subElements; }
        }

        public ObjectSizeData(Type t)
        {
            this.t = t;
        }

        public int Count
        {
            get { return count; }
            set { count = value; }
        }
        public long RunningSize
        {
            get { return runningSize; }
            set { runningSize = value; }
        }
        public long LargestObject
        {
            get { return largestObject; }
            set { largestObject = value; }
        }
        /// <summary>
        /// Sizes are whole kilobytes from integer division, so 1536 bytes prints as 1k. Children
        /// are indented two more spaces and sorted by ascending RunningSize.
        /// </summary>
        public void Write(StringBuilder sb, string prefix)
        {
            sb.Append(prefix).Append(t.Name)
                .Append(": Size = ").Append(runningSize / 1024)
                .Append("k  Count = ").Append(Count)
                .Append("  LargestObject = ").Append(largestObject / 1024)
                .AppendLine("k");
            var array = SubElements.Values.ToArray();
            Array.Sort(array);
            Array.ForEach(array, 
                e => e.Write(sb, prefix + "  "));
        }

        /// <summary>
        /// Objects that are not ObjectSizeData compare as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as ObjectSizeData;
            if (other == null)
                return 0;
            return RunningSize.CompareTo(other.RunningSize);
        }
    }

    /// <summary>
    /// Factory to maintain and create IDataSizeProviders.
    /// </summary>
    public class ObjectSizeProviderFactory : RegistrationBase<IObjectSizeProvider>
    {
        private static ObjectSizeProviderFactory instance;
        public static ObjectSizeProviderFactory Instance
        {
            get
            {
                // The factory is created lazily on first access, with no locking. All
                // registrations are made before the instance is returned.
                if (instance == null)
                {
                    instance = new ObjectSizeProviderFactory();

                    #region primitives
                    instance.RegisterObjectForType(typeof(string), new StringSizeProvider());
                    instance.RegisterObjectForType(typeof(bool), new DefinedSizeProvider(1));
                    instance.RegisterObjectForType(typeof(byte), new DefinedSizeProvider(1));
                    instance.RegisterObjectForType(typeof(char), new DefinedSizeProvider(1));
                    instance.RegisterObjectForType(typeof(decimal), new DefinedSizeProvider(16));
                    instance.RegisterObjectForType(typeof(Enum), new DefinedSizeProvider(1));
                    instance.RegisterObjectForType(typeof(float), new DefinedSizeProvider(4));
                    instance.RegisterObjectForType(typeof(int), new DefinedSizeProvider(8));
                    instance.RegisterObjectForType(typeof(long), new DefinedSizeProvider(16));
                    instance.RegisterObjectForType(typeof(sbyte), new DefinedSizeProvider(1));
                    instance.RegisterObjectForType(typeof(uint), new DefinedSizeProvider(4));
                    instance.RegisterObjectForType(typeof(ulong), new DefinedSizeProvider(8));
                    instance.RegisterObjectForType(typeof(ushort), new DefinedSizeProvider(2));

                    // Type objects are counted as zero bytes.
                    instance.RegisterObjectForType(typeof(Type), new DefinedSizeProvider(0)); 

                    instance.RegisterObjectForType(typeof(DateTime), new DefinedSizeProvider(8));


                    #endregion


                    #region custom Size providers


                    //  things that know how big they are!.
                    instance.RegisterObjectForType(typeof(IObjectSize), new SpecifiedSizeProvider());


                    // byte[] is registered on its own so its length is counted directly instead of
                    // element by element.
                    instance.RegisterObjectForType(typeof(byte[]), new ByteArraySizeProvider());

                    // can handle anything enumerable
                    instance.RegisterObjectForType(typeof(System.Collections.IEnumerable), new EnumerableSizeProvider());

                    // can handle anything enumerable
                    instance.RegisterObjectForType(typeof(Array), new EnumerableSizeProvider());



                    #endregion
                }
                return instance;
            }
        }
    }







    /// <summary>
    /// Provides a size for flat byte arrays.  This should save costs for potentially recursive calculations.
    /// </summary>
    public class ByteArraySizeProvider : IObjectSizeProvider
    {
        public void GetObjectSize(object value, ObjectSizeData d)
        {
            var byteSet = value as byte[];
            if (byteSet == null)
                return;
            
            // Each array counts once, and its size is its Length. For example, a 4096-byte array
            // adds 4096.
            d.Count++;
            // add the counted size.
            d.RunningSize = byteSet.Length + d.RunningSize;
            if (byteSet.Length > d.LargestObject)
                d.LargestObject = byteSet.Length;
        }
    }

    /// <summary>
    /// Provides sizes for objects that know their own size
    /// </summary>
    public class SpecifiedSizeProvider : IObjectSizeProvider
    {
        public void GetObjectSize(object value, ObjectSizeData d)
        {
            IObjectSize specified = value as IObjectSize;
            if (specified == null)
                return;
            specified.GetObjectSize(d);
        }
    }

    /// <summary>
    /// This can handle anything you can throw at it that's enumerable, sizing each element it contains.
    /// </summary>
    public class EnumerableSizeProvider : IObjectSizeProvider
    {
        public void GetObjectSize(object value, ObjectSizeData d)
        {
            var enumerable = value as System.Collections.IEnumerable;
            if (enumerable == null)
                return;
            // The collection itself counts once. Each element is sized into a sub-entry keyed by
            // the element's runtime type.
            d.Count++;
            SyncDictionary<Type, SampleSize> subElementSampleSize = new SyncDictionary<Type, SampleSize>();

            // hash list.  try to ensure we don't include children twice.
            HashSet<object> visited = new HashSet<object>();
            foreach (var o in enumerable)
            {
                ObjectSizeData subSizeData = null;
                // Calling GetType on a null element throws.
                if (o == null)
                    continue;
                if (!d.SubElements.TryGetValue(o.GetType(), out subSizeData))
                {
                    subSizeData = new ObjectSizeData(o.GetType());
                    d.SubElements[o.GetType()] = subSizeData;
                }
                    var lastSize = subSizeData.RunningSize;
                    DataUtilities.InternalObjectSize(subSizeData, o, visited, true, subElementSampleSize);
                    // The parent adds only this element's growth, so totals already held in a
                    // reused sub-entry are not counted again. LargestObject tracks the largest
                    // single element.
                    var increase = subSizeData.RunningSize - lastSize;

                    d.RunningSize = d.RunningSize + increase;
                    if (increase > d.LargestObject)
                        d.LargestObject = increase;

            }
        }
    }



    /// <summary>
    /// knows how to size strings.
    /// </summary>
    public class StringSizeProvider : IObjectSizeProvider
    {

        public void GetObjectSize(object value, ObjectSizeData d)
        {
            d.Count++;
            // Counts two bytes per UTF-16 char with no object overhead, so "abc" counts as 6
            // bytes.
            int size = value.ToString().Length * sizeof(Char);
            d.RunningSize = size + d.RunningSize;
            if (size > d.LargestObject)
                d.LargestObject = size;

        }
    }

    /// <summary>
    /// handles fields that we know the size of from the outset.
    /// </summary>
    public class DefinedSizeProvider : IObjectSizeProvider
    {
        private int definedSize;
        /// <summary>
        /// Sets the size of the objects sent in as a static size.  this should be used in the case where the properties of the object is not likely to change.
        /// </summary>
        /// <param name="definedSize">Size of the object in bytes</param>
        public DefinedSizeProvider(int definedSize)
        {
            this.definedSize = definedSize;
        }
        /// <summary>
        /// Adds a fixed size and never updates LargestObject.
        /// </summary>
        public void GetObjectSize(object value, ObjectSizeData d)
        {
            d.Count++;
            d.RunningSize = definedSize + d.RunningSize;
        }
    }




    /// <summary>
    /// Stores whether or not this object should be sampled.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ObjectSizeSamplingAttribute : Attribute
    {
        /// <summary>
        /// Sampling is allowed unless this is set to false.
        /// </summary>
        public bool SamplingAllowed { get { return _samplingAllowed; } set { _samplingAllowed = value; } }
        private bool _samplingAllowed = true;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ReflectionSizeAttribute : Attribute
    {
    }

    /// <summary>
    /// Defines pieces of an object that should be explicitly excluded from sizing, so as to maintain a consistent single flush size.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ExcludeFromSizingAttribute : Attribute
    {
    }
}
