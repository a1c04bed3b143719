using System;
using Newtonsoft.Json;

namespace ObbeLio
{
    /// <summary>
    /// Saved as indented JSON in CompileResult.json. CompileError is null on success and after an
    /// exception.
    /// </summary>
    public class CompileResult
    {
        /// <summary>
        /// This is the passed in CompileParameters.Id 
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// The full path of the file that was written out, This was based on what was sent in and adjusted if it did not exist in the proper folder. 
        /// </summary>
        public string OutputAssemblyPath { get; set; }
        /// <summary>
        /// CompileError Object
        /// </summary>
        public CompileError CompileError { get; set; }
        /// <summary>
        /// Converts the Compile Result to Json
        /// </summary>
        /// <returns>Json string of the Compile Result</returns>
        internal string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    /// <summary>
    /// Every field is set only when at least one failure exists.
    /// </summary>
    public class CompileError
    {
        /// <summary>
        /// Errors and warnings treated as errors
        /// </summary>
        public string Errors { get; set; }
        /// <summary>
        /// Same as what is in Errors but without warnings
        /// </summary>
        public string ErrorsWithoutWarnings { get; set; }
        /// <summary>
        /// Files that had errors add by Csharp Compiler
        /// </summary>
        public string[] Files { get; set; }
        /// <summary>
        /// Boolean to tell if any errors were trapped. 
        /// </summary>
        public bool HasErrors { get; set; }
    }
}
