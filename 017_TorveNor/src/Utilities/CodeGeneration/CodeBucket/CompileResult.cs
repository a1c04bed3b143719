/*
 * Data carriers for a compile outcome. CompileResult links the run Id to the output assembly path
 * and a CompileError, which holds error text with and without warnings, a Files list and a
 * HasErrors flag.
 */
namespace TorveNor.Utilities.CodeGeneration.CodeBucket
{
    public class CompileResult
    {
        public string Id { get; set; }
        public string OutputAssemblyPath { get; set; }
        public CompileError CompileError { get; set; }
    
        public CompileResult()
        {

        }
    }

    public class CompileError
    {
        public string Errors { get; set; }
        public string ErrorsWithoutWarnings { get; set; }
        public string[] Files { get; set; }
        public bool HasErrors { get; set; }

        public CompileError()
        {

        }
    }

    
}
