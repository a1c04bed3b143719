/*
 * Defines DataList, a linked list of key/value pairs with constructors for empty, copied and
 * wrapped lists, plus AlleTix, which holds one pair and a reference to the next.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Data.ORMapper.FieldMapping;
using TorveNor.Utilities.Data.Mapping;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.Mapping
{
    class AlleTix
    {
        internal KeyValuePairDataStructure Value;
        internal AlleTix Next;
    }

    public class DataList : SimpleLinkList<KeyValuePairDataStructure>
    {
        public DataList()
        {
        }

        public DataList(DataList d)
        {
            if (d != null)
                foreach (var dp in d)
                    Add(new KeyValuePairDataStructure(dp.Key, dp.GetValueWithoutPreprocessing()));
        }

        public DataList(IList<KeyValuePairDataStructure> internalList)
        {
            // A null internalList throws here, whereas the copy constructor accepts null.
            foreach (var kvp in internalList)
            {
                base.Add(kvp);
            }
        }
    }
}
