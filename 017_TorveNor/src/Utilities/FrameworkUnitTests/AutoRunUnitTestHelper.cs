/*
 * Registers, removes and looks up auto-run test entries, and builds the register and unregister
 * menu actions for a test class or method. An entry with a null method name stands for the whole
 * class; any other entry stands for one method. Lookups read the entity cache, and writes go
 * through Store and Delete on the entity. GetActions decides which actions to offer from the
 * current registrations, and those actions call back into the add and delete methods here.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    internal static class AutoRunUnitTestHelper
    {

        internal static void AddAutoRunTest(Type testType, FrameworkUnitTestType unitTestType)
        {
            CreateAutoRunTest(testType, null, unitTestType);
        }

        internal static void AddAutoRunTestMethod(Type testType, String methodName, FrameworkUnitTestType unitTestType)
        {
            CreateAutoRunTest(testType, methodName, unitTestType);
        }

        /// <summary>
        /// Checks the type before storing. A Native test must implement IUnitTest, and an NUnit
        /// test must carry TestFixtureAttribute. Registration is refused whenever a whole-class
        /// entry already exists, even when only a method is being added.
        /// </summary>
        private static void CreateAutoRunTest(Type testType, String methodName, FrameworkUnitTestType unitTestType)
        {
            if (unitTestType == FrameworkUnitTestType.Native && !typeof(IUnitTest).IsAssignableFrom(testType))
            {
                throw new LoggedException($"Provided type must be a {nameof(IUnitTest)}");
            }

            if (unitTestType == FrameworkUnitTestType.NUnit && testType.GetCustomAttribute<TestFixtureAttribute>() == null)
            {
                throw new LoggedException($"Provided type must be a NUnit Test");
            }

            if (IsAutoRunTest(testType))
            {
                throw new LoggedException($"UnitTest '{testType.FullName}' is tagged to run at startup already");
            }

            // The constructor's Native default is overwritten at once by the initializer, so the
            // stored kind is always the one passed in.
            AutoRunUnitTest test = new AutoRunUnitTest(testType.FullName, null, FrameworkUnitTestType.Native)
            {
                MethodName = methodName,
                UnitTestType = unitTestType
            };

            test.Store();
        }

        /// <summary>
        /// With no method name this removes only the whole-class entry, not any per-method entries;
        /// it throws if the exact match is missing.
        /// </summary>
        internal static void DeleteAutoRunTest(Type testType, String methodName = null)
        {
            AutoRunUnitTest testToDelete = Get(testType.FullName, methodName);
            if (testToDelete == null)
            {
                throw new LoggedException($"AutoRunUnitTest is not found for unit test {testType.FullName}");
            }

            testToDelete.Delete();
        }

        internal static bool IsAutoRunTest(Type testType)
        {
            return Get(testType.FullName, null) != null;
        }

        internal static bool IsAutoRunTestMethod(Type testType, String methodName)
        {
            return Get(testType.FullName, methodName) != null;
        }

        /// <summary>
        /// Both names must match exactly, so passing null for the method finds only the whole-class
        /// entry and never a method entry.
        /// </summary>
        internal static AutoRunUnitTest Get(String testTypeName, String methodName)
        {
            return EntityCache<AutoRunUnitTest>.GetCache().AllEntities.FirstOrDefault((ar) => ar.TestTypeName == testTypeName && ar.MethodName == methodName);
        }

        /// <summary>
        /// Resolves every cached entry's type, so an entry whose class no longer loads is left out
        /// of the result.
        /// </summary>
        public static AutoRunUnitTest[] GetAllValid()
        {
            return EntityCache<AutoRunUnitTest>.GetCache().AllEntities.Where(test => test.IsValid()).ToArray();
        }
        /// <summary>
        /// Builds up to two actions. The first, at order 10, is for the method: Unregister if it is
        /// registered, Register only when the whole class is not. The second, at order 11, is for
        /// the class. When methodName is null the method check equals the class check.
        /// </summary>
        public static BaseActionType[] GetActions(FrameworkUnitTestType unitTestType, Type testClass, String methodName)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            String category = "AutoRun at Start-Up";

            if (IsAutoRunTestMethod(testClass, methodName))
            {
                actions.Add(new SimpleAction("UnRegister Test", null, () => DeleteAutoRunTest(testClass, methodName))
                {
                    Category = category,
                    Order = 10,
                    RefreshScope = ActionRefreshScope.OwningFolder
                });
            }
            else if (!IsAutoRunTest(testClass))
            {
                actions.Add(new SimpleAction("Register Test", null, () => AddAutoRunTestMethod(testClass, methodName, unitTestType))
                {
                    Category = category,
                    Order = 10,
                    RefreshScope = ActionRefreshScope.OwningFolder
                });
            }

            if (IsAutoRunTest(testClass))
            {
                actions.Add(new SimpleAction("UnRegister All Tests In Class", null, () => DeleteAutoRunTest(testClass))
                {
                    Category = category,
                    Order = 11,
                    RefreshScope = ActionRefreshScope.OwningFolder
                });
            }
            else
            {
                actions.Add(new SimpleAction("Register All Tests In Class", null, () => AddAutoRunTest(testClass, unitTestType))
                {
                    Category = category,
                    Order = 11,
                    RefreshScope = ActionRefreshScope.OwningFolder
                });
            }
            // Every action refreshes its owning folder, so the offered set is rebuilt from the new
            // registrations after one runs.
            return actions.ToArray();
        }
    }
}
