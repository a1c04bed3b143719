/*
 * Defines a string-keyed dictionary that can also return an entry's stored value without resolving
 * references.
 */
using System.Collections.Generic;

namespace TorveNor.Design.Flow.Mapping
{
    public interface IReferenceAwareDictionary : IDictionary<string, object>
    {
        object GetDataWithoutResolvingReference(string name);
    }    
}
