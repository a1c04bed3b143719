/*
 * Exposes the nested input mappings that make up a composite mapping.
 */
namespace TorveNor.Design.Flow.Mapping
{
    public interface IComplexInputMapping
    {
        IInputMapping[] SubMappings { get; }
    }
}
