namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    /// <summary>
    /// Gives out the editor of a stored procedure definition (AddProcedure) as its context.
    /// </summary>
    public class ProcedureContextBuilder : IDatabaseContextBuilder
    {
        public IDatabaseDefinitionContext Create()
        {
            return new AddProcedure();
        }
    }
}
