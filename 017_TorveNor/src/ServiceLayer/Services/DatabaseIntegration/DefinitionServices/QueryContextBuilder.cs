namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    /// <summary>
    /// Gives out a new QueryDefinitionContext for each query being added or edited.
    /// </summary>
    public class QueryContextBuilder : IDatabaseContextBuilder
    {
        public IDatabaseDefinitionContext Create()
        {
            return new QueryDefinitionContext();
        }
    }
}
