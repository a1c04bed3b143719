using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [ShapeImageAndColorProvider(null, "flow step images|flow_data.svg")]
    [AutoRegisterMethodsOnClass(true, "System", "Advanced", "Studio")]
    public class ProjectReportingSteps
    {
        /// <summary>
        /// Generates a report for the project in the given folder.
        /// </summary>
        /// <param name="folderId">The id of the folder to analyze.</param>
        /// <returns>The report file.</returns>
        public static FileData GenerateReportForFolderId([FolderPickerEditor] string folderId)
        {
            // A new service is created on each call and uses the current user's context.
            ProjectConversionService service = new ProjectConversionService();
            // The folder id comes from the folder picker and names the project's folder.
            return service.GenerateReportForProject(UserContextHolder.GetCurrent(), folderId);
        }

		/// <summary>
		/// Generates a report of a module.
		/// </summary>
		/// <param name="moduleName">The name of the module.</param>
		/// <returns>The report file.</returns>
		public static FileData GenerateReportForModuleName(string moduleName)
		{
            // Same service as the folder report, but it selects the module by name instead of by
            // folder id.
            ProjectConversionService service = new ProjectConversionService();
            return service.GenerateReportForModule(UserContextHolder.GetCurrent(), moduleName);
        }
    }
}
