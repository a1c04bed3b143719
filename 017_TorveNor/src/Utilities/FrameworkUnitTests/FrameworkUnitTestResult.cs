/*
 * Record of one test run's outcome, serialized as a data contract and shown as a platform entity
 * with actions to run the test again. Result, timing, notes and details are filled in by whoever
 * creates the record, while Categories is read live from the FrameworkUnitTestCategoryAttribute on
 * TestClass. Before passing MethodName to UnitTestController, the re-run actions strip any " {"
 * suffix from it through GetRealMethodName. NUnit results also offer browser-based re-runs.
 * TestClass and Environment carry no DataMember, so after a serialization round trip Categories is
 * empty and the actions receive a null TestClass.
 */
using System;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.EntityDetails;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Reflection;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    [DataContract]
    public class FrameworkUnitTestResult : IPlatformEntity
    {
        private TestResult result;
        private string className;
        private string methodName;
        private int timeTaken;
        private int timeExpected;
        private string notes;
        private string details;
        private Type testClass;
        private FrameworkUnitTestType unitTestType;

        public Type TestClass
        {
            get { return testClass; }
            set { testClass = value; }
        }

        public string Categories
        {
            get
            {
                // Without a class there is no attribute to read.
                if (TestClass == null)
                {
                    return "";
                }
                // Only the class-level attribute is read; an attribute on the method is not
                // consulted here.
                FrameworkUnitTestCategoryAttribute unitTestAttribute = TestClass.GetCustomAttribute<FrameworkUnitTestCategoryAttribute>();
                if (unitTestAttribute != null)
                {
                    return String.Join(", ", unitTestAttribute.Categories ?? new String[0]);
                }
                return "";
            }
            set { }
        }

        #region Properties

        [DataMember]
        public string ID
        {
            get
            {
                // Uses the same "Class|Method" key as FrameworkUnitTest.ID, so a result and the
                // test it came from share an ID. The setter ignores writes.
                return className + "|" + methodName;
            }
            set { }
        }

        [DataMember]
        public TestResult Result
        {
            get { return result; }
            set { result = value; }
        }

        [DataMember]
        public string ResultName
        {
            // The enum name of Result. The empty setter discards incoming values.
            get { return Result.ToString(); }
            set { }
        }

        [DataMember]
        public string ClassName
        {
            get { return className; }
            set { className = value; }
        }

        [DataMember]
        public string MethodName
        {
            get { return methodName; }
            set { methodName = value; }
        }

        [DataMember]
        public int TimeTaken
        {
            get { return timeTaken; }
            set { timeTaken = value; }
        }

        [DataMember]
        public int TimeExpected
        {
            get { return timeExpected; }
            set { timeExpected = value; }
        }

        [DataMember]
        [IncludePropertyInEntityDetails]
        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        [DataMember]
        [IncludePropertyInEntityDetails]
        public string Details
        {
            get { return details; }
            set { details = value; }
        }

        [DataMember]
        public DateTime RunWhen { get; set; }

        [DataMember]
        public virtual FrameworkUnitTestType UnitTestType
        {
            get { return unitTestType; }
            set { unitTestType = value; }
        }

        /// <summary>
        /// Treated as a browser name: ReRunInTheSameBrowser passes it as the single entry of the
        /// browser list, and that action is offered only when this value is non-empty.
        /// </summary>
        public string Environment { get; set; }
        #endregion

        #region IPlatformEntity implementation
        public string GetEntityShortName()
        {
            return className + ": " + methodName;
        }

        public string GetEntityDescription()
        {
            // Joins details and notes, e.g. "Timeout -- retried", before HTML is converted to
            // plain text. A null part joins as empty text.
            return StringUtils.HtmlToAscii(details + " -- " + notes);
        }

        public virtual BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var actions = new List<BaseActionType>();

            // These four actions are added for every test type; the NUnit block below adds more.
            actions.Add(new SimpleAction("Re-Run Test", null, ReRunTest) { DisplayType = ActionDisplayType.Primary, Order = 0 });
            actions.Add(new SimpleAction("Run All Tests In Class", null, ReRunAllTestsInClass) { DisplayType = ActionDisplayType.Primary, Order = 1 });

            // Each of these two actions queues five separate jobs instead of running on the
            // calling thread.
            actions.Add(new SimpleAction("Re-Run Test -  5 threads", null, ReRunTest5Threads) { DisplayType = ActionDisplayType.Primary, Order = 0 });
            actions.Add(new SimpleAction("Run All Tests In Class - 5 threads", null, ReRunAllTestsInClass5Threads) { DisplayType = ActionDisplayType.Primary, Order = 1 });

            if (UnitTestType == FrameworkUnitTestType.NUnit)
            {
                // The same-browser re-run needs the recorded Environment, so it is omitted when
                // that value is null or empty.
                if (!String.IsNullOrEmpty(Environment))
                {
                    // The second argument repeats the "Re-Run UI Test" text that the Select
                    // Browsers action below uses as its Category.
                    actions.Add(new SimpleAction("In The Same Browser", "Re-Run UI Test", ReRunInTheSameBrowser){ DisplayType = ActionDisplayType.Primary, Order = 0 });
                }
                actions.Add(new MakeMultiStringSelectionAction("Select Browsers",
                                                              "Choose browsers to run test in",
                                                              RunInCertainBrowsers,
                                                              MakeMultiSelectionType.CheckedListBox,
                                                              "Choose browsers to run test in", "Run UI Test In Certain Browsers", "Run", new String[0],
                                                              NUnitTestExecutionSettings.GetAllBrowserNames())
                                                              { Category = "Re-Run UI Test" });
            }

            // The cleaned method name is used here too, so the auto-run actions see the plain
            // method name.
            actions.AddRange(AutoRunUnitTestHelper.GetActions(UnitTestType, TestClass, GetRealMethodName()));

            return actions.ToArray();
        }

        private void ReRunInTheSameBrowser()
        {
            UnitTestController.RunNUnitTestInBrowsers(TestClass, GetRealMethodName(), new string[] { Environment });
        }

        private void RunInCertainBrowsers(AbstractUserContext userContext, string entityID, string[] answer)
        {
            // If no browsers are chosen, no run starts.
            if (answer.Length == 0)
            {
                return;
            }
            UnitTestController.RunNUnitTestInBrowsers(TestClass, GetRealMethodName(), answer);
        }

        private string GetRealMethodName()
        {
            var methodName = MethodName;
            // Cuts the name at the first " {", e.g. "Checkout {x}" becomes "Checkout". A name
            // without that marker, null, or "" is returned unchanged.
            if (!String.IsNullOrEmpty(methodName) && methodName.Contains(" {"))
            {
                methodName = methodName.Substring(0, methodName.IndexOf(" {"));
            }
            return methodName;
        }

        private void ReRunTest5Threads(AbstractUserContext usercontext, string entityid)
        {
            for (int i = 0; i < 5; i++)
            {
                // Each job is scheduled for now and named "Test0" through "Test4". The lambda
                // reads UnitTestType and TestClass when the job runs, not when it is queued.
                ThreadJobService.AddToQueue(DateUtilities.Now(), new DefaultThreadJob(() =>
                {
                    string realMethodName = GetRealMethodName();
                    switch (UnitTestType)
                    {
                        case FrameworkUnitTestType.Native:
                            UnitTestController.RunNativeUnitTest(TestClass, false, realMethodName);
                            break;
                        case FrameworkUnitTestType.NUnit:
                            UnitTestController.RunNUnitTest(TestClass, realMethodName, null, 0, null);
                            break;
                    }
                }), "Test" + i);
            }
        }

        private void ReRunAllTestsInClass5Threads(AbstractUserContext usercontext, string entityid)
        {
            for (int i = 0; i < 5; i++)
            {
                ThreadJobService.AddToQueue(DateUtilities.Now(), new DefaultThreadJob(() =>
                {
                    // The same dispatch as ReRunAllTestsInClass, once per queued job.
                    switch (UnitTestType)
                    {
                        case FrameworkUnitTestType.Native:
                            UnitTestController.RunNativeUnitTest(TestClass, false, null);
                            break;
                        case FrameworkUnitTestType.NUnit:
                            UnitTestController.RunNUnitTest(TestClass, null, null, 0, null);
                            break;
                    }
                }), "Test" + i);
            }
        }


        private void ReRunAllTestsInClass()
        {
            // The null method name is what widens the run to the whole class. Other test types
            // fall through the switch and nothing runs.
            switch (UnitTestType)
            {
                case FrameworkUnitTestType.Native:
                    UnitTestController.RunNativeUnitTest(TestClass, false, null);
                    break;
                case FrameworkUnitTestType.NUnit:
                    UnitTestController.RunNUnitTest(TestClass, null, null, 0, null);
                    break;
            }
        }

        private void ReRunTest()
        {
            // The name is resolved once, before the switch.
            string methodName = GetRealMethodName();
            switch (UnitTestType)
            {
                case FrameworkUnitTestType.Native:
                    UnitTestController.RunNativeUnitTest(TestClass, false, methodName);
                    break;
                case FrameworkUnitTestType.NUnit:
                    UnitTestController.RunNUnitTest(TestClass, methodName, null, 0, null);
                    break;
            }
        }
        #endregion

        #region Methods

        public override String ToString()
        {
            // Produces text such as "OrderTests/Totals - <Result>   <Details>", with three spaces
            // before the details. It uses the raw MethodName, including any " {" suffix.
            return String.Format("{0}/{1} - {2}   {3}", ClassName, MethodName, result, Details);
        }

        #endregion
    }
}
