namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    /// <summary>
    /// A parameter of a query typed in the query editor; its type is taken from the value.
    /// </summary>
    public class QueryContextParameter
    {
        public string Name { get; set; }

        public object DefaultValue { get; set; }
    }
}
