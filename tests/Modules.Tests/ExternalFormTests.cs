using Decisions.UnitTests.Web.Core.Controllers;
using Decisions.UnitTests.Web.Core.Models;
using Microsoft.AspNetCore.Mvc;
using Xunit;

namespace Modules.Tests
{
	/// <summary>
	/// The external form test controller, as MVC calls its actions: the page shows the form of a
	/// waiting flow step, and the posted answer sends the browser back to the flow's callback with
	/// the step's ids and the chosen outcome.
	/// </summary>
	public class ExternalFormTests
	{
		[Fact]
		public void TheExternalFormSendsTheAnswerBackToTheFlow()
		{
			ExternalFormController controller = new ExternalFormController();
			ViewResult page = Assert.IsType<ViewResult>(controller.ExternalFormTestPage("Approve the order?", "Order 42", "step 1", "flow&1", "http://localhost/PostDataToFlow?x=1"));
			ExternalFormTestModel form = Assert.IsType<ExternalFormTestModel>(page.Model);
			Assert.Equal(("~/Views/ExternalForm/ExternalFormTestPage.cshtml", "Order 42", "Approve the order?"), (page.ViewName, form.Title, form.Message));

			RedirectResult answer = Assert.IsType<RedirectResult>(controller.ExternalFormTestPage(form, "Approved"));
			Assert.Equal("http://localhost/PostDataToFlow?x=1&FlowTrackingId=flow%261&StepTrackingId=step+1&OutcomePath=Approved", answer.Url);
		}
	}
}
