using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Utilities.CodeGeneration
{
    /// <summary>
    /// A method as the code templates see it: its name, its return declaration and its arguments
    /// in order.
    /// </summary>
    public class CodeMethodDefinition
    {
        public string Name { get; set; }
        public DataDeclaration Return { get; set; }
        public DataDeclaration[] Arguments { get; set; }
    }
}
