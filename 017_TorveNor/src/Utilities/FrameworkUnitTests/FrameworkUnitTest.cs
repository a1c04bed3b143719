/*
 * Represents one discoverable unit test, identified by a class name and a method name, as a
 * platform entity that the UI can list and act on. GetEntityActions builds the action menu. It
 * always offers "run this test" and "run its whole class", adds browser selection for NUnit tests,
 * and appends whatever auto-run actions AutoRunUnitTestHelper supplies. Each run action switches
 * on UnitTestType and calls UnitTestController, so TestClass, MethodName and UnitTestType must all
 * be set before any action is invoked.
 */
using System;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    public class FrameworkUnitTest : IPlatformEntity
    {
        private string className;
        private string methodName;
        /// <summary>
        /// This field is readonly, so only the three-argument constructor fills it. After the
        /// parameterless constructor it stays null, which the Categories getter guards against.
        /// </summary>
        private readonly string[] _categories;

        #region Constructors

        public FrameworkUnitTest()
        {
        }

        public FrameworkUnitTest(string className, string methodName, string[] categories)
        {
            this.className = className;
            this.methodName = methodName;
            // A null category list becomes an empty array, so Categories yields "" for it.
            _categories = categories ?? new String[0];
        }

        #endregion

        #region IPlatformEntity implementation

        [DataMember]
        public string ID
        {
            get
            {
                // The key is the class and method joined by a pipe, e.g. class "OrderTests" and
                // method "Totals" give "OrderTests|Totals". The setter ignores writes, so the key
                // always follows the two names.
                return className + "|" + methodName;
            }
            set { }
        }


        public string ClassName
        {
            get { return className; }
            set { className = value; }
        }

        public string MethodName
        {
            get { return methodName; }
            set { methodName = value; }
        }

        public string Categories
        {
            // Categories are joined with a comma and a space, e.g. {"Fast","Db"} gives "Fast, Db".
            // A null or empty list gives "".
            get { return String.Join(", ", _categories ?? new String[0]); }
            set { }
        }

        public bool IsAutoRun
        {
            get
            {
                // True when either the whole class or this one method is marked for auto-run. The
                // class check runs first and short-circuits the method check.
                return AutoRunUnitTestHelper.IsAutoRunTest(TestClass)
                     || AutoRunUnitTestHelper.IsAutoRunTestMethod(TestClass, MethodName);
            }
        }

        public string GetEntityShortName()
        {
            return ClassName + ": " + MethodName;
        }

        public Type TestClass { get; set; }

        public FrameworkUnitTestType UnitTestType { get; set; }

        /// <summary>
        /// The enum name as text, for display.
        /// </summary>
        public string UnitTestTypeName => UnitTestType.ToString();

        public string GetEntityDescription()
        {
            return "";
        }
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var actions = new List<BaseActionType>
                              {
                                  new SimpleAction("Run Test", null, RunTest),
                                  new SimpleAction("Run All Tests In Class", null, RunAllTestsInClass),
                              };

            // Browser selection is offered only for NUnit tests. Native tests get just the two run
            // actions plus the auto-run ones.
            if (UnitTestType == FrameworkUnitTestType.NUnit)
            {
                actions.Add(new MakeMultiStringSelectionAction("Run UI Test In Certain Browsers",
                                                               "Choose browsers to run test in",
                                                               RunInCertainBrowsers,
                                                               MakeMultiSelectionType.CheckedListBox,
                                                               "Choose browsers to run test in", "Run UI Test In Certain Browsers", "Run", new String[0],
                                                               NUnitTestExecutionSettings.GetAllBrowserNames()));
            }

            actions.AddRange(AutoRunUnitTestHelper.GetActions(UnitTestType, TestClass, MethodName));

            return actions.ToArray();
        }

        private void RunInCertainBrowsers(AbstractUserContext userContext, string entityID, string[] answer)
        {
            // An empty browser selection starts nothing.
            if (answer.Length == 0)
            {
                return;
            }
            UnitTestController.RunNUnitTestInBrowsers(TestClass, MethodName, answer);
        }

        private void RunTest()
        {
            // Types other than Native and NUnit fall through the switch, so for them the action
            // does nothing.
            switch (UnitTestType)
            {
                case FrameworkUnitTestType.Native:
                    UnitTestController.RunNativeUnitTest(TestClass, false, MethodName);
                    break;
                case FrameworkUnitTestType.NUnit:
                    UnitTestController.RunNUnitTest(TestClass, MethodName, null, 0, null);
                    break;
            }
        }

        private void RunAllTestsInClass()
        {
            switch (UnitTestType)
            {
                case FrameworkUnitTestType.Native:
                    // Passing null instead of MethodName is the only difference from RunTest.
                    UnitTestController.RunNativeUnitTest(TestClass, false, null);
                    break;
                case FrameworkUnitTestType.NUnit:
                    UnitTestController.RunNUnitTest(TestClass, null, null, 0, null);
                    break;
            }
        }

        #endregion
    }
}
