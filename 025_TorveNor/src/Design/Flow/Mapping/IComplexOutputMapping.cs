/*
 * Exposes the nested output mappings that make up a composite mapping.
 */
namespace TorveNor.Design.Flow.Mapping
{
    public interface IComplexOutputMapping
    {
        IOutputMapping[] SubMappings { get; }
    }
}
