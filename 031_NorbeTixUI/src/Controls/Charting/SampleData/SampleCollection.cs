/*
 * Yields a fixed set of ten sample data items, each with a label, a value and a false flag. The
 * items are produced lazily each time the collection is enumerated, and the non-generic enumerator
 * forwards to the generic one.
 */
namespace NorbeTix.UI.Controls.Charting.SampleData
{
using System.Collections.Generic;


    public class SampleCollection : IEnumerable<AggregatedDataItem>
    {

        
        /// <summary>
        /// Each call starts a new iterator, so every enumeration yields new item instances in the
        /// same order.
        /// </summary>
        public IEnumerator<AggregatedDataItem> GetEnumerator()
        {
            yield return new AggregatedDataItem("9/6/2011", 53, false);
            yield return new AggregatedDataItem("9/2/2011", 42, false);
            yield return new AggregatedDataItem("8/31/2011", 43, false);
            yield return new AggregatedDataItem("8/30/2011", 43, false);
            yield return new AggregatedDataItem("8/23/2011", 47, false);
            yield return new AggregatedDataItem("8/22/2011", 45, false);
            yield return new AggregatedDataItem("8/21/2011", 40, false);
            yield return new AggregatedDataItem("8/19/2011", 39, false);
            yield return new AggregatedDataItem("8/17/2011", 42, false);
            yield return new AggregatedDataItem("8/16/2011", 43, false);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
