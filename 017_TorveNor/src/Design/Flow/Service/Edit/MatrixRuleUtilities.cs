/*
 * Static helpers for a MatrixRule. One narrows the rule's input data descriptions to a path, and
 * the other turns an evaluation result into a list of DataPair values. Neither keeps state, so
 * they can be called in any order.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Service.Edit;
using Decisions.FlowSets;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Design.Flow.RuleTable;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// Helper class with utilities for <see cref="MatrixRule"/>.
    /// </summary>
    public class MatrixRuleUtilities
    {
        public static DataDescription[] GetDataDescriptions(MatrixRule rule, string path, DataDescriptionType descriptionType)
        {
            // A rule with no input data becomes an empty array, so a blank path returns an empty
            // array rather than null.
            var allDescriptions = rule.GetAllInputData() ?? new DataDescription[0];
            // A null, empty or whitespace path returns every input description; any other path is
            // resolved against the full set.
            var someDescriptions = string.IsNullOrWhiteSpace(path)
                ? allDescriptions
                : DataUtilities.GetDataDescriptions(allDescriptions, path, descriptionType, false);

            return someDescriptions;
        }
        public static IEnumerable<DataPair> BuildDataPairsFromResult(MatrixRule rule, object result, string singleOutputName)
        {
            var results = new List<DataPair>();

            // An array of DataPair counts as several named outputs and is copied in order. Any
            // other value, null included, becomes a single pair named singleOutputName; for
            // example, the result 42 with name "Out" gives one pair, Out=42.
            if (result is DataPair[]  resultsArr) results.AddRange(resultsArr);
            else results.Add(new DataPair(singleOutputName, result));

            return results;
        }
    }
}
