/*
 * A parameterless factory for IDatabaseDefinitionContext instances.
 */
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    public interface IDatabaseContextBuilder
    {
        IDatabaseDefinitionContext Create();
    }
}
