/*
 * Supplies boolean steps for flows: a pass-through, a text-to-bool parser, a random true/false
 * with a chosen chance of true, and a sampling rule that fixes the mix of true and false over
 * every 100 calls. Both random methods build a new Random from the clock plus an instance counter
 * that they bump on each call. The sampling counts live in a static dictionary keyed by sample
 * name, so all instances share them.
 */
using System;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;
using NCalc;
using TorveNor.Data.Caching;
using System.Xml.Serialization;
using TorveNor.Data;
using System.Web;
using Newtonsoft.Json;
using System.Data.Common;
using System.Data.OleDb;
using System.Net.Http.Headers;
using System.Net.Mime;
using TorveNor.ServiceLayer;
using System.Xml.Schema;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Net.Http;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using TorveNor.Design.Flow.CoreRuleSteps;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [EmbeddedElement]
    [ShapeImageAndColorProvider(null, "flow step images|rule.svg")]
    [AutoRegisterMethodsOnClass(true, "Data", "Rules")]
    public class BoolSteps
    {
        /// <summary>
        /// Bumped before each random draw and added to the clock seed, so calls that read the same
        /// clock value still get different seeds; each instance keeps its own counter.
        /// </summary>
        private int incrementSeed = 11;
        /// <summary>
        /// Length of one sampling window: SamplingRule clears a key's counters once they add up to
        /// this.
        /// </summary>
        private int totalPercent = 100;

        public bool TrueFalseRule(bool value)
        {

            return value;
        }

        /// <summary>
        /// Reads 1, T, Y, True, Yes and Ok (any case) as true and 0, F, N, False and No as false;
        /// any other text gives null.
        /// </summary>
        public bool? ParseBool(string value)
        {
            // Null becomes empty text and surrounding spaces are trimmed, so null or blank input
            // falls to the default case.
            switch ((value ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "1": case "t": case "y": case "true": case "yes": case "ok":
                    return true;
                case "0": case "f": case "n": case "false": case "no":
                    return false;
                default:
                    return null;
            }
        }

        [ExcludeMethodAsDefault]
        public bool RandomRule(int PercentTrue = 50)
        {
            long seedBase = DateUtilities.Now().Ticks;
            this.incrementSeed++;
            // Takes the last five digits of the tick count as text, giving a seed from 0 to 99999
            // that always fits an int.
            int seed = int.Parse(seedBase.ToString().Substring(seedBase.ToString().Length - 5));
            Random rand = new Random(seed + this.incrementSeed);
            int randomNumber = rand.Next(100);

            // Next(100) gives 0 to 99, so PercentTrue 50 makes 0–49 true; 0 or below is never
            // true, and 100 or above is always true.
            return randomNumber < PercentTrue;
        }

        private static SyncDictionary<string, TrueFalseCount> _list = new SyncDictionary<string, TrueFalseCount>();
        [ExcludeMethodAsDefault]
        public bool SamplingRule(string sampleKey = "Test Sample Key", int percentTrue = 50)
        {
            bool returnValue = false;
            int percentFalse = totalPercent - percentTrue;

            long seedBase = DateUtilities.Now().Ticks;
            incrementSeed = incrementSeed + 1;
            int seed = int.Parse(seedBase.ToString().Substring(seedBase.ToString().Length - 5));
            Random rand = new Random(seed + incrementSeed);
            int randomNumber = rand.Next(100);

            // The check, the insert and the counter updates below run under one lock, so
            // concurrent calls on the same key do not interleave.
            lock (_list)
            {
            if (!_list.ContainsKey(sampleKey)) _list[sampleKey] = new TrueFalseCount();

            // For percentTrue from 0 to 100: with 30, percentFalse is 70, so the first 30 true
            // draws in a window count as true and later ones are turned into false, while false
            // draws past 70 are turned into true; each window of 100 calls ends with exactly 30
            // true and 70 false.
            if (randomNumber < percentTrue)
            {
                if (_list[sampleKey].TrueCount < percentTrue)
                {
                    _list[sampleKey].TrueCount = _list[sampleKey].TrueCount + 1;
                    returnValue = true;
                }
                else
                {
                    returnValue = false;
                    _list[sampleKey].FalseCount = _list[sampleKey].FalseCount + 1;
                }
            }
            else
            {
                if (_list[sampleKey].FalseCount < percentFalse)
                {
                    _list[sampleKey].FalseCount = _list[sampleKey].FalseCount + 1;
                }
                else
                {
                    _list[sampleKey].TrueCount = _list[sampleKey].TrueCount + 1;
                    returnValue = true;
                }
            }

            if (_list[sampleKey].TrueCount + _list[sampleKey].FalseCount == totalPercent)
            {
                _list[sampleKey].TrueCount = 0;
                _list[sampleKey].FalseCount = 0;
            }
            }

            return returnValue;
        }
    }

    public class TrueFalseCount
    {
        public int TrueCount { get; set; }

        public int FalseCount { get; set; }
    }
}
