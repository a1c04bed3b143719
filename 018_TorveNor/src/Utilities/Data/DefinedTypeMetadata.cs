/*
 * Settable container pairing base class names with property descriptions.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
    public class DefinedTypeMetadata
    {
        public string[] BaseClasses { get; set; }
        public DataDescription[] Properties { get; set; }
    }
}
