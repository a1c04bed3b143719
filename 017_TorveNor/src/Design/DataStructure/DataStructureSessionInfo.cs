/*
 * Carries a structure's validation outcome: a flag plus the issues found.
 */
namespace TorveNor.Design.DataStructure
{
	public class DataStructureSessionInfo
	{
		public bool HasValidationIssues { get; set; }
		public ValidationIssue[] Issues { get; set; }
	}
}
