/*
 * Drives the Jasmine HTML report page through Selenium and turns its spec results into framework
 * unit test results. The page is opened by its page id. Callers first call WaitForDone, which
 * waits for the summary bar. GetResults then reads the JSON text of the .apiReport element,
 * deserializes it into JasmineTestResult objects and converts each one with ToFrameworkResult.
 * Each lookup uses the driver held by the base page.
 */
using System;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using Newtonsoft.Json;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using TestResult = TorveNor.Design.Flow.Service.Debugging.TestResult;

namespace JaltaTec.UnitTests.Web
{
    public class JasmineReportPage : BaseUrlAccessiblePage
    {
        private const string PAGE_ID = "6f1a9544-ae88-11e8-9354-f8633fd1a537";

        public JasmineReportPage(RemoteWebDriver driver) : base(driver, $"?PageId={PAGE_ID}", true, ".jasmine_html-reporter")
        {
        }

        public JasmineReportPage WaitForDone()
        {
            // Jasmine shows the jasmine-bar summary once the run ends, so its presence marks
            // completion before results are read.
            this.WaitToBeMounted(By.ClassName("jasmine-bar"));
            return this;
        }

        public void WaitForAllPassed()
        {
            try
            {
                IWebElement passedbar = this._driver?.FindElementByCssSelector(".jasmine-bar.jasmine-passed");

                if (passedbar == null)
                    throw new Exception("jasmine-passed is not found");
            }
            catch (Exception ex)
            {
                // Any lookup failure is rethrown under one message, with the original kept as the
                // inner exception.
                throw new Exception("Some jasmine tests failed", ex);
            }
        }

        public JSUnitTestResult[] GetResults()
        {
            var results = new List<JSUnitTestResult>();

            // A report whose JSON text is null deserializes to null, which becomes an empty result
            // list here.
            foreach (var result in GetJasmineResults() ?? new JasmineTestResult[0])
            {
                results.Add(result.ToFrameworkResult());
            }

            return results.ToArray();
        }

        public JasmineTestResult[] GetJasmineResults()
        {
            try
            {
                IWebElement apiReport = this._driver?.FindElementByCssSelector(".apiReport");
                apiReport.ScrollIntoView();

                if (apiReport == null)
                    throw new Exception("apiReport is not found");

                string dataHtml = apiReport.Text;
                // Null JSON values are skipped, so those properties keep their C# defaults.
                var jsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

                return JsonConvert.DeserializeObject<JasmineTestResult[]>(dataHtml, jsonSettings);
            }
            catch (Exception ex)
            {
                throw new Exception("Some jasmine tests failed", ex);
            }
        }
    }

    /// <summary>
    ///  Jasmine test result.
    ///  https://jasmine.github.io/api/edge/JsApiReporter.html#.SpecResult
    /// </summary>
    public class JasmineTestResult
    {
        public string Status { get; set; }
        /// <summary>
        /// Status matching is exact and case-sensitive, so "Passed" would match none of these.
        /// </summary>
        public bool IsPassed => this.Status == "passed";
        public bool IsFailed => this.Status == "failed";
        public bool IsPending => this.Status == "pending";
        public string Description { get; set; } // "should return case with passed message"
        public string FullName { get; set; } // "HttpResponse should return case with passed message"

        /// <summary>
        /// ClassName is FullName with every occurrence of Description removed, for example
        /// "HttpResponse should return case with passed message" minus the description leaves
        /// "HttpResponse ".
        /// </summary>
        public JSUnitTestResult ToFrameworkResult()
        {
            return new JSUnitTestResult
            {
                Result = GetFrameworkResult(),
                MethodName = Description,
                ClassName = FullName.Replace(Description, ""),
                UnitTestType = FrameworkUnitTestType.JS
            };
        }

        /// <summary>
        /// Passed maps to Pass and failed maps to Error. Pending, or any other status, maps to
        /// None.
        /// </summary>
        private TestResult GetFrameworkResult()
        {
            if (this.IsPassed)
            {
                return TestResult.Pass;
            }
            else if (this.IsFailed)
            {
                return TestResult.Error;
            }

            return TestResult.None;
        }
    }
}
