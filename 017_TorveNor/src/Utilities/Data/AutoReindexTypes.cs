/*
 * Byte-sized reindex modes. Value 3 is numerically the sum of the count value (1) and the percent
 * value (2).
 */
using System.Xml.Serialization;

namespace TorveNor.Utilities.Data
{
    public enum AutoReindexTypes : byte
    {
        Off = 0,
        PackBasedOnCount = 1,
        PackBasedOnPercent = 2,
        PackBasedOnCountOrPercent = 3,
    }
}
