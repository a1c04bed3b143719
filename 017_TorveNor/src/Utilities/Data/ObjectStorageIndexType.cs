/*
 * Index entry kinds. Sorted is 42, while the other members run from 0 to 2.
 */
using System.Xml.Serialization;

namespace TorveNor.Utilities.Data
{
    public enum ObjectStorageIndexType
    {
        Sorted = 42,
        NotUsed = 0,
        Deleted = 1,
        Data = 2,
    }
}
