/*
 * Opens a flow that contains an external form step by its id and checks the rendered form. Its
 * button and label must load, and the label must come to show the expected user text.
 */
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web
{
	[TestFixture]
	[FrameworkUnitTestCategory("Smoke Test", "Form Controls", "External Form Step")]
	public class RunFlowThroughExternalFormStepTest : BaseUnitTest
	{
		/// <summary>
		/// Id of the flow that RunFlowPage opens, so a flow with this id must exist on the server.
		/// </summary>
		private const string EXTERNAL_FORM_STEP_WITH_ADDITIONAL_FLOW = "b8476da3-62bd-11e5-8ca8-902b34b80ee3";

		[Test]
		public void ExternalFormStepWithFlowTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				RunFlowPage runFlowPage = new RunFlowPage(driver, EXTERNAL_FORM_STEP_WITH_ADDITIONAL_FLOW);
				runFlowPage.WaitForPortalSpinner();

				SilverButton nextButton = runFlowPage.GetComponentByID<SilverButton>("60b69303-38c4-484c-a77b-8593d167fd68");
				FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: Silver button is not loaded on form.");

				SilverLabel silverLabel = runFlowPage.GetComponentByID<SilverLabel>("406747f0-12ad-4435-8030-1e93ed0630eb");
				FrameworkUnitTestAssertion.Assert(silverLabel.IsLoaded, "Fail: Silver label is not loaded on form.");

				silverLabel.AssertUntilTextMatch("admin@portal.example", "Fail: Label text value does not match");
			}, null, false);
		}
	}
}
