using System;

namespace TorveNor.Utilities.Data.ObjectComparison
{
    /// <summary>
    /// Annotation to add to properties which should be included in a comparison normally, but
    /// shouldn't be considered unique or special enough to be included in a ShallowComparison.
    /// Use SecondaryComparisonAttribute instead if the property is unique enough to be 
    /// included in a shallow comparison, but shouldn't be included in a normal ObjectComparison.
    /// This attribute overrides SecondaryComparisonAttribute.
    /// </summary>
    public class SkipInComparisonAttribute : Attribute
    {
        
    }
}
