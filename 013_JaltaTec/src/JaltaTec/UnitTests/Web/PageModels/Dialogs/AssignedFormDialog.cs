using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	/// <summary>
	/// Represents the dialog that displays when user press submit in an assigned form while
	/// having unsaved changes in the form
	/// </summary>
	[ExcludeFromCodeCoverage]
	// ReSharper disable once UnusedMember.Global
	[Description("Dialog that displays when user tries submitting the assigned form with unsaved changed.")]
	public class AssignedFormDialog : ConfirmDialog
	{
		protected override string MessageElementClassName => "dialog-message";

		public AssignedFormDialog(BasePage page) : base(page, "Assigned Form")
		{
		}
	}
}
