using TorveNor.Utilities.CodeGeneration;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// The generated report run method: the report's registration id, the mapping of result
    /// columns onto the result type and the runtime-editable filters the arguments are copied onto.
    /// </summary>
    public class ReportCodeMethodDefinition : CodeMethodDefinition
    {
        public string RegistrationID { get; set; }
        public ReportCodeResultFieldMapping[] ResultMapping { get; set; }
        public CodeFilter[] Filters { get; set; }
    }
}
