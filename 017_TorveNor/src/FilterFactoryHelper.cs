/*
 * Labels types that share a short name: GetDuplicateTypeNamesFromTypes finds the clashing short
 * names, and GetUniqueTypeNameFromType adds the namespace to a type's name only when its name is
 * among those clashes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class FilterFactoryHelper
{
    public static string[] GetDuplicateTypeNamesFromTypes(List<Type> types)
    {
        if (types == null || types.Count() == 0)
        {
            return new string[0];
        }

        return types.GroupBy(x => x.Name) 
            .Where(g => g.Count() > 1) 
            .Select(g => g.Key)
            .ToArray();
    }

    public static string GetUniqueTypeNameFromType(Type type, string typeName, IEnumerable<string> duplicateNames)
    {
        if (type == null || String.IsNullOrEmpty(typeName) || duplicateNames == null)
        {
            return String.Empty;
        }

        string rtrn = typeName;

        // The clash test uses type.Name, but the fallback returns the caller's typeName. For
        // example, Filter in namespaces A and B gives "Filter [A]" and "Filter [B]".
        if (duplicateNames.Contains(type.Name))
        {
            rtrn = type.Name + " [" + type.Namespace + "]";
        }

        return rtrn;
    }
}
