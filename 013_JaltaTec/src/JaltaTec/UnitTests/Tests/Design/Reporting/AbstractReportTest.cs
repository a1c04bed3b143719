/*
 * Base for report tests: runs as an authenticated test (the base constructor gets true), and its
 * Setup runs the base setup first, then assigns a fixed folder id and new runtime and designer
 * report services.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.Report.Service;

namespace JaltaTec.UnitTests.Tests.Design.Reporting
{
	public abstract class AbstractReportTest : AuthenticatedTest
	{
		private const string UNIT_TESTS_FOLDER_ID = "882d54e6-6f12-11e4-9010-bbe00278d969";
		protected string folderId;
		protected ReportViewService runtimeService;
		protected ReportService designerService;

		[UnitTestSetupMethod()]
		public override void Setup()
		{
			base.Setup();
			folderId = UNIT_TESTS_FOLDER_ID;
			runtimeService = new ReportViewService();
			designerService = new ReportService();
		}

		protected AbstractReportTest() : base(true)
		{
		}
	}

}
