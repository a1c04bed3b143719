/*
 * Page model for a designer that adds nothing to FormDesigner; both constructors only forward the
 * driver, ids and fixed strings to it.
 */
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Designer
{
	public class EndFormDesigner : FormDesigner
	{
		public EndFormDesigner(RemoteWebDriver driver) : base(driver, 0)
		{ }

		public EndFormDesigner(
			RemoteWebDriver driver,
			string folderId,
			string formId) :
			base(driver, folderId, formId, "formId", "admin@testsite.example", "admin")
		{ }
	}
}
