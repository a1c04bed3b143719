/*
 * Persistable record of where a select-value piece goes: the entity, step and piece ids plus a
 * path, each stored as a string through the WritableValue attributes. The parameterless
 * constructor leaves all four null.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Mapping.SelectValue
{
    [Writable]
    public class PieceDestinationInfo
    {
        public PieceDestinationInfo()
        {
        }

        public PieceDestinationInfo(string entityId, string stepId, string pieceId, string path)
        {
            EntityId = entityId;
            StepId = stepId;
            PieceId = pieceId;
            Path = path;
        }

        [WritableValue]
        public string EntityId { get; set; }
        [WritableValue]
        public string StepId { get; set; }
        [WritableValue]
        public string PieceId { get; set; }
        [WritableValue]
        public string Path { get; set; }
    }
}
