/*
 * Picks the hints to show. These are all hints sharing the lowest non-negative HintOrder, or else
 * only the first hint, or an empty array for null or empty input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Hints;

namespace NorbeTix.UI.LocalServices
{
    public static class HintUtilities
    {
        public static IEnumerable<AbstractHintData> GetHintsToShow( this IEnumerable<AbstractHintData> hints )
        {
            //Handle HintOrder
            if (hints != null)
            {
                if (hints.Any(h => h.HintOrder > -1))
                {
                    // Example: orders 3, -1, 1, 1 return both hints with order 1.
                    var lowestOrder = hints.Where(h => h.HintOrder > -1).Min(h => h.HintOrder);
                    return hints.Where(h => h.HintOrder == lowestOrder);
                }
                else if (hints != null && hints.Count() > 0)
                {
                    return new[] { hints.First() };
                }
            }
            return new AbstractHintData[0];
        }
    }
}
