/*
 * Reruns the inherited date picker tests under the de-DE culture, signing in with a separate
 * account, by overriding the base fixture's virtual Culture, UserId and Password properties.
 */
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.Extensions;
using OpenQA.Selenium.Remote;

using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class DatePickerCompositeControlCultureTest : DatePickerCompositeControlTest
    {
        /// <summary>
        /// The inherited tests hand this value to the date pickers before checking dates, so the
        /// same DateTime expectations are checked in the de-DE locale.
        /// </summary>
        public override string Culture
        {
            get { return @"de-DE"; }
        }

        public override string UserId
        {
            get { return @"german@testsite.example"; }
        }

        public override string Password
        {
            get { return @"<user-password>"; }
        }
    }
}
