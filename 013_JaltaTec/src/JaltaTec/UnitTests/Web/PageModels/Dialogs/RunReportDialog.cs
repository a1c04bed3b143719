/*
 * Report dialog found by its title, with the report body under the .Silverpart element; closing
 * goes straight to Dialog.Close.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;

using NUnit.Framework;

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;


namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	public class RunReportDialog : ReportDialog
	{
		public RunReportDialog(BasePage page, string dialogTitle) : base(page, dialogTitle, ".Silverpart")
		{
		}

		public void CloseReportDialog()
		{
			this.Close();
		}
	}
}
