using System;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Represent a factory that can search for rule steps. This is for steps with string outputs (String and 
    /// Text) and Enumeration outputs.
    /// </summary>
    /// <remarks>
    /// This is implemented by behaviors for Script Steps (which output strings) and Static Value Steps (which can 
    /// output Strings and Enumerations).
    /// </remarks>
    public interface ISearchableRuleStepFactory
    {
        /// <summary>
        /// Searches for rule steps that can produce the given data type, filtered by the search
        /// string.
        /// </summary>
        FlowStepToolboxInformation[] SearchStepsInformation(string ruleId, DataDescription data, string folderId, string searchString);
    }
}
