/*
 * Opens a report in the browser by building a report-runner URL from the base URL and a report id,
 * plus one of three ways to identify the caller: user credentials with an optional extra query
 * pair, a guest flag, or a session id. Each constructor maximizes the window, navigates, and only
 * then binds page-object fields through PageFactory. The report viewer wrapper is built on first
 * access and reused after that.
 */
using System;
using OpenQA.Selenium.Support.PageObjects;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Tests.Utilities;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels
{
    class RunReportPage : BasePage
    {
        private ReportViewerInNewWindow reporViewerPart = null;
        public RunReportPage(RemoteWebDriver driver, string reportId, Tuple<string, string> parameter = null, string userId = "admin@company.example", string password = "admin") : base(driver)
        {
            driver.Manage().Window.Maximize();
            string url = $"{Helpers.GetBaseUrl()}/H?reportId={reportId}&userid={userId}&password={password}&ForceFormat=true&Chrome=Off";

            // Only one extra query pair can be added. For example, ("Region", "West") appends
            // "&Region=West" after the fixed flags.
            if(parameter != null)
            {
                url = url + $"&{parameter.Item1}={parameter.Item2}";
            }

            driver.Navigate().GoToUrl(url);
            PageFactory.InitElements(_driver, this);
        }
        public RunReportPage(RemoteWebDriver driver, string reportId, bool isGuest) : base(driver)
        {
            driver.Manage().Window.Maximize();
            string url = $"{Helpers.GetBaseUrl()}/H?reportId={reportId}&Guest={isGuest}&ForceFormat=true&Chrome=Off";
            driver.Navigate().GoToUrl(url);
            PageFactory.InitElements(_driver, this);
        }
        public RunReportPage(RemoteWebDriver driver, string reportId, string sessionId) : base(driver)
        {
            driver.Manage().Window.Maximize();
            string url = $"{Helpers.GetBaseUrl()}/H?reportId={reportId}&sessionid={sessionId}&ForceFormat=true&Chrome=Off";

            driver.Navigate().GoToUrl(url);
            PageFactory.InitElements(_driver, this);
        }

        /// <summary>
        /// The wrapper is created lazily and cached, so every caller of this page shares the same
        /// viewer instance.
        /// </summary>
        public ReportViewerInNewWindow ReportViewerPart
        {
            get
            {
                if (reporViewerPart == null)
                {
                    reporViewerPart = new ReportViewerInNewWindow(this);
                }
                return reporViewerPart;
            }
        }
    }
}
