namespace TorveNor.Utilities.CodeGeneration
{
    /// <summary>
    /// A generated service as the code templates see it. AllDataTypes lists the type names the
    /// code depends on.
    /// </summary>
    public class ServiceCodeDefinition
    {
        public string Name { get; set; }
        public CodeMethodDefinition MainMethod { get; set; }
        public string[] AllDataTypes { get; set; }
    }
}
