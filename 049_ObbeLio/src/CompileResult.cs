namespace ObbeLio
{
    public class CompileResult
    {
        public string Id { get; set; }
        public string OutputAssemblyPath { get; set; }
        public CompileError CompileError { get; set; }
    }

    /// <summary>
    /// Filled only when emit fails. Files lists every .cs file that was parsed.
    /// </summary>
    public class CompileError
    {
        public string Errors { get; set; }
        public string ErrorsWithoutWarnings { get; set; }
        public string[] Files { get; set; }

        public bool HasErrors { get; set; }
    }
}
