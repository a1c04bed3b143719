/*
 * Estimates how much memory object graphs use. ObjectSizeData accumulates the count, total size
 * and largest size for one type, plus a tree of per-type sub-entries; Write prints this tree
 * indented, with sizes in whole kilobytes. ObjectSizeProviderFactory is a lazily built singleton
 * registry that maps types to IObjectSizeProvider implementations. It holds fixed sizes for
 * primitives, character-based sizes for strings, length for byte arrays, self-reported sizes for
 * IObjectSize, and per-item measurement for enumerables. Each provider adds its findings to the
 * ObjectSizeData it is handed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorveNor.Utilities.Data;

/// <summary>
/// Per-type sampling state; the enumerable provider creates an empty map of these and passes it to
/// DataUtilities.InternalObjectSize.
/// </summary>
public class SampleSize
{
    public long currentTotal;
    public int sampled;

    public List<long> samples = new List<long>();
}

public class ObjectSizeData : IComparable
{
    private int count;
    private long runningSize;
    private long largestObject;
    private Type t;
    /// <summary>
    /// Child entries keyed by runtime type, filled by providers that measure items.
    /// </summary>
    private SyncDictionary<Type, ObjectSizeData> subElements = new SyncDictionary<Type, ObjectSizeData>();
    
    public ObjectSizeData(Type t)
    {
        this.t = t;
    }

    public int Count
    {
        get
        {
            return this.count;
        }
        set
        {
            this.count = value;
        }
    }

    public long RunningSize
    {
        get
        {
            return this.runningSize;
        }
        set
        {
            this.runningSize = value;
        }
    }

    public long LargestObject
    {
        get
        {
            return this.largestObject;
        }
        set
        {
            this.largestObject = value;
        }
    }

    public SyncDictionary<Type, ObjectSizeData> SubElements
    {
        get
        {
            return this.subElements;
        }
    }

    public void Write(StringBuilder sb, string prefix)
    {
        // Integer division truncates, so 1500 bytes prints as 1k and anything under 1024 bytes as
        // 0k.
        sb.Append(prefix).Append(t.Name).Append(": Size = ").Append(runningSize/1024).Append("k  Count = ")
            .Append(Count).Append("  LargestObject = ").Append(largestObject/1024).AppendLine("k");
        var subElementsToInspect = subElements.Values.ToArray();
        // Children print smallest first, because CompareTo orders by RunningSize ascending.
        Array.Sort(subElementsToInspect);
        Array.ForEach(subElementsToInspect, (e) =>
        {
            e.Write(sb, prefix + "  ");
        });
    }

    public int CompareTo(object obj)
    {
        var other = obj as ObjectSizeData;

        // Anything that is not an ObjectSizeData compares equal.
        if (other is null)
        {
            return 0;
        }

        return RunningSize.CompareTo(other.RunningSize);
    }
}

public class ObjectSizeProviderFactory : RegistrationBase<IObjectSizeProvider>
{
    private static ObjectSizeProviderFactory instance;

    public static ObjectSizeProviderFactory Instance
    {
        get 
        {
            // All providers are registered inside the first getter call.
            if (instance == null)
            {
                instance = new ObjectSizeProviderFactory();
                instance.RegisterObjectForType(typeof(string), new StringSizeProvider());

                instance.RegisterObjectForType(typeof(bool), new DefinedSizeProvider(1));

                instance.RegisterObjectForType(typeof(byte), new DefinedSizeProvider(1));
                instance.RegisterObjectForType(typeof(char), new DefinedSizeProvider(1));
                instance.RegisterObjectForType(typeof(decimal), new DefinedSizeProvider(16));
                instance.RegisterObjectForType(typeof(Enum), new DefinedSizeProvider(1));
                instance.RegisterObjectForType(typeof(float), new DefinedSizeProvider(4));
                instance.RegisterObjectForType(typeof(int), new DefinedSizeProvider(8)); // Assume 64 bit.
                instance.RegisterObjectForType(typeof(long), new DefinedSizeProvider(16));
                instance.RegisterObjectForType(typeof(sbyte), new DefinedSizeProvider(1));
                instance.RegisterObjectForType(typeof(uint), new DefinedSizeProvider(4));
                instance.RegisterObjectForType(typeof(ulong), new DefinedSizeProvider(8));
                instance.RegisterObjectForType(typeof(ushort), new DefinedSizeProvider(2));
                instance.RegisterObjectForType(typeof(Type),  new DefinedSizeProvider(0));
                instance.RegisterObjectForType(typeof(DateTime), new DefinedSizeProvider(8));

                // Types implementing IObjectSize report their own size.
                instance.RegisterObjectForType(typeof(IObjectSize), new SpecifiedSizeProvider());

                instance.RegisterObjectForType(typeof(byte[]), new ByteArraySizeProvider());
                
                // IEnumerable and Array both get per-item measurement; byte[] has its own provider
                // registered just above.
                instance.RegisterObjectForType(typeof(System.Collections.IEnumerable), new EnumerableSizeProvider());
                instance.RegisterObjectForType(typeof(Array), new EnumerableSizeProvider());
            }

            return instance;
        }
        
    }
}

public class ByteArraySizeProvider : IObjectSizeProvider
{
    public void GetObjectSize(object value, ObjectSizeData d)
    {
        byte[] byteArray = value as byte[];

        if (byteArray == null) return;

        // Counts one array and adds its length in bytes. A 2048-byte array adds 2048 and becomes
        // LargestObject if no larger one was seen.
        d.Count++;
        d.RunningSize += byteArray.Length;

        if (byteArray.Length > d.LargestObject)
        {
            d.LargestObject = byteArray.Length;
        }
    }
}
    
public class SpecifiedSizeProvider : IObjectSizeProvider
{
    public void GetObjectSize(object value, ObjectSizeData d)
    {
        IObjectSize iObjectSize = value as IObjectSize;
        
        if (iObjectSize == null) return;

        iObjectSize.GetObjectSize(d);
    }
}

public class EnumerableSizeProvider : IObjectSizeProvider
{
    public void GetObjectSize(object value, ObjectSizeData d)
    {
        var enumerable = value as System.Collections.IEnumerable;

        if (enumerable is null)
        {
            return;
        }

        // The collection itself counts once; its items are counted in the sub-entries, not in
        // d.Count.
        d.Count++;

        SyncDictionary<Type, SampleSize> reflectionSample = new SyncDictionary<Type, SampleSize>();

        // checkedObjects and reflectionSample are created per call and shared by all items of this
        // one enumeration.
        HashSet<object> checkedObjects = new HashSet<object>();

        foreach (object step in enumerable)
        {
            if (step == null) continue;

            ObjectSizeData stepSize = null;
            if (!d.SubElements.TryGetValue(step.GetType(), out stepSize))
            {
                stepSize = new ObjectSizeData(step.GetType());
                d.SubElements[step.GetType()] = stepSize;
            }

            // Size of this object is computed by checking how much bigger the step is.
            long sizeBeforeStep = stepSize.RunningSize;
            DataUtilities.InternalObjectSize(stepSize, step, checkedObjects, true, reflectionSample);
            // Example: a sub-entry at 100 bytes that reaches 160 after this item gives the item a
            // size of 60. That 60 is added to d and compared with d.LargestObject.
            long stepObjectSize = stepSize.RunningSize - sizeBeforeStep;
            d.RunningSize = d.RunningSize + stepObjectSize;

            if (stepObjectSize > d.LargestObject) d.LargestObject = stepObjectSize;
        }
    }
}

public class StringSizeProvider : IObjectSizeProvider
{
    public void GetObjectSize(object value, ObjectSizeData d)
    {
        d.Count++;
        // Assume 2-bytes per character.
        var size = value.ToString().Length*2;
        // For "abc" the size is 6; it is added to RunningSize and kept as LargestObject when
        // larger.
        d.RunningSize = size + d.RunningSize;
        if (size > d.LargestObject) d.LargestObject = size;
    }
}
    
public class DefinedSizeProvider : IObjectSizeProvider
{
    private int definedSize;

    public DefinedSizeProvider(int definedSize)
    {
        this.definedSize = definedSize;
    }

    #region IObjectSize Members

    public void GetObjectSize(object value, ObjectSizeData d)
    {
        // Adds the fixed size once per value; LargestObject is left unchanged.
        d.Count++;
        d.RunningSize = this.definedSize + d.RunningSize;
    }

    #endregion
}

/// <summary>
/// This attribute can be applied to a class to define whether or not its values can be sampled
/// when the object is being sized.
/// For example:
///		it does not make sense to sample a list of steps as there can only ever be one of each step instance.
///		BUT a list of string IS a good candidate for sampling.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ObjectSizeSamplingAttribute : Attribute
{												
    /// <summary>
    /// Defaults to true, so a bare [ObjectSizeSampling] allows sampling.
    /// </summary>
    private bool _samplingAllowed = true;
    public bool SamplingAllowed
    {
        get
        {
            return _samplingAllowed;
        }
        set
        {
            _samplingAllowed = value;
        }
    }
}

/// <summary>
/// A class marker that carries no data.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ReflectionSizeAttribute : Attribute
{ }
    
/// <summary>
/// A field marker that carries no data.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ExcludeFromSizingAttribute : Attribute
{ }
