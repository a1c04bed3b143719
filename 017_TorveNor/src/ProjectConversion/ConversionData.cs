/*
 * Mutable holder for conversion results: converted flows and rules, plus a map from old form ids
 * to new ones, all starting empty.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow;

namespace TorveNor.ProjectConversion
{
    public class ConversionData
    {
        public List<Flow> ConvertedFlows = new List<Flow>();
        public List<Rule> ConvertedRules = new List<Rule>();
        public Dictionary<string, string> OldFormIdToNewFormIdMap = new Dictionary<string, string>();
    }
}
