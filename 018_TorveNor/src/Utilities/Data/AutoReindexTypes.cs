/*
 * Byte-backed reindex modes: off, or pack by count, by percent, or by either.
 */
namespace TorveNor.Utilities.Data 
{
    public enum AutoReindexTypes : byte 
    {
        Off,
        PackBasedOnCount,
        PackBasedOnPercent,
        PackBasedOnCountOrPercent
    }
}
