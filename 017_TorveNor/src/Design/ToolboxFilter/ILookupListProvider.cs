/*
 * Returns lookup items for a given type, as a dictionary keyed by string.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.ToolboxFilter
{
    public interface ILookupListProvider
    {
        Dictionary<string, object> GetLookupItems(Type t);
    }
}
