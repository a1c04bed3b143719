/*
 * Aspose.Words replacing callback that records the text of every match it receives, then tells the
 * replace operation to skip or perform that replacement, as chosen at construction.
 * GetMatchedValues returns the recorded matches with duplicates removed.
 */
using Aspose.Words.Replacing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TorveNor.Utilities.AsposeHelpers
{
    public class AggregateResultsReplacingCallback : IReplacingCallback
    {
        List<string> matchedValues;
        bool skipReplacement;

        public AggregateResultsReplacingCallback(bool skipReplacing)
        {
            this.skipReplacement = skipReplacing;
        }

        ReplaceAction IReplacingCallback.Replacing(ReplacingArgs args)
        {
            if (matchedValues == null)
            {
                matchedValues = new List<string>();
            }

            matchedValues.Add(args.Match.Value);

            if (skipReplacement)
            {
                return ReplaceAction.Skip;
            }

            return ReplaceAction.Replace;
        }

        public string[] GetMatchedValues(bool matchCase = true)
        {
            if (matchedValues == null)
            {
                return new string[0];
            }
            // Case-sensitive by default; otherwise matches that differ only in case under the
            // current culture, such as "Total" and "TOTAL", count as one.
            if (matchCase == true)
            {
                return matchedValues.Distinct().ToArray();
            }
            else
            {
                return matchedValues.Distinct(StringComparer.CurrentCultureIgnoreCase).ToArray();
            }

        }

    }
}
