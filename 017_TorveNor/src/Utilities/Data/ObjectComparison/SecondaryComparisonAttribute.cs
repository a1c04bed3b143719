using System;

namespace TorveNor.Utilities.Data.ObjectComparison
{
    /// <summary>
    /// Annotation to add to properties which should be considered unique enough to be included in 
    /// a shallow comparison, but should be excluded by default if running a regular 
    /// ObjectComparison.Compare(obj1, obj2).
    /// Use SkipInComparison if the property shouldn't be compared normally, but should be included 
    /// with other properties in a shallow comparison.
    /// SkipInComparisonAttribute overrides this attribute.
    /// </summary>
    public class SecondaryComparisonAttribute : Attribute
    {
        
    }
}
