using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.CodeGeneration.CodeBucket
{
	/// <summary>
	/// Lists stored compile results under the Infrastructure reports.
	/// </summary>
	[AutoRegisterReportElement("Code Compile Result", new string[] { "Infrastructure" })]
	public class CodeCompileResultDataSource : BaseORMReportSource<CodeCompileResult>
	{
		public CodeCompileResultDataSource()
		{
			// Lets the report show each result's entity actions, such as delete and backup
			// download.
			this.ExposeActions = true;
		}
	}
}
