using System.Collections;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.Mapping;

public interface IReferenceAwareDictionary : IDictionary<string, object>
{
    /// <summary>
    /// Gets the object without resolving references
    /// Never use this in a Design-Time implementation
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    object GetDataWithoutResolvingReference(string name);
}
