/*
 * Assertion helpers that test code calls to fail a unit test by throwing, along with the exception
 * types that carry those failures and an attribute that tags tests with categories. Most checks
 * share one pattern: when the condition fails, optionally launch the debugger, then throw
 * FrameworkAssertion with the message formatted from the extra values. AssertEqual,
 * AssertArraysEqual, AssertException and AssertHaveLength build on Assert and AssertAlways rather
 * than throwing directly. FrameworkTestMissing is a separate type from FrameworkAssertion, so a
 * catch block can tell the two apart.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    public class FrameworkUnitTestAssertion
    {
        /// <summary>
        /// The message is a String.Format pattern. For example, Assert(x &gt; 0, "x was {0}", x)
        /// with x equal to -3 fails with "x was -3".
        /// </summary>
        public static void Assert(bool expectedCondition, String message, params object[] values)
        {
            if (!expectedCondition)
            {
                // BreakOnAssertion is checked first, so the settings are read only when it is
                // false. If either one is true, the debugger is launched before the throw.
                if (UnitTestController.BreakOnAssertion || Settings.GetSettings().LaunchDebuggerOnUnitTestFail)
                {
                    Debugger.Launch();
                    throw new FrameworkAssertion(String.Format(message, values));
                }
                else
                {
                    throw new FrameworkAssertion(String.Format(message, values));
                }
            }
        }

        public static void AssertTestMissing(string expectedResult = null)
        {
            // A null expected result becomes "", so the exception message is never null.
            throw new FrameworkTestMissing(expectedResult ?? "");
        }

        /// <summary>
        /// Fails unconditionally and, unlike Assert, never launches the debugger.
        /// </summary>
        public static void AssertAlways(String message, params object[] values)
        {
            throw new FrameworkAssertion(String.Format(message, values));
        }
        public static void AssertIsNull(object value, string message, params object[] values)
        {
            // Passes only for null; any non-null value fails.
            if (value != null)
            {
                if (UnitTestController.BreakOnAssertion || Settings.GetSettings().LaunchDebuggerOnUnitTestFail)
                {
                    Debugger.Launch();
                    throw new FrameworkAssertion(String.Format(message, values));
                }
                else
                {
                    throw new FrameworkAssertion(String.Format(message, values));
                }
            }

        }

        public static void AssertNotNull(object value, string message, params object[] values)
        {
            if (value == null)
            {
                if (UnitTestController.BreakOnAssertion || Settings.GetSettings().LaunchDebuggerOnUnitTestFail)
                {
                    Debugger.Launch();
                    throw new FrameworkAssertion(String.Format(message, values));
                }
                else
                {
                    throw new FrameworkAssertion(String.Format(message, values));
                }
            }
        }

        public static void AssertNotEmpty(Array list, String message, params object[] values)
        {
            // Null counts as empty here, so a null array fails this check.
            if (list == null || list.Length == 0)
            {
                if (UnitTestController.BreakOnAssertion || Settings.GetSettings().LaunchDebuggerOnUnitTestFail)
                {
                    Debugger.Launch();
                    throw new FrameworkAssertion(String.Format(message, values));
                }
                else
                {
                    throw new FrameworkAssertion(String.Format(message, values));
                }
            }
        }

        public static void AssertIsEmpty(Array list, String message, params object[] values)
        {
            // The mirror of AssertNotEmpty: both null and zero-length arrays pass.
            if (list != null && list.Length > 0)
            {
                if (UnitTestController.BreakOnAssertion || Settings.GetSettings().LaunchDebuggerOnUnitTestFail)
                {
                    Debugger.Launch();
                    throw new FrameworkAssertion(String.Format(message, values));
                }
                else
                {
                    throw new FrameworkAssertion(String.Format(message, values));
                }
            }
        }

        public static void AssertStringNotEmpty(String value, String message, params object[] values)
        {
            // Null and "" fail, but a whitespace-only string such as " " passes.
            if (string.IsNullOrEmpty(value))
            {
                if (UnitTestController.BreakOnAssertion || Settings.GetSettings().LaunchDebuggerOnUnitTestFail)
                {
                    Debugger.Launch();
                    throw new FrameworkAssertion(String.Format(message, values));
                }
                else
                {
                    throw new FrameworkAssertion(String.Format(message, values));
                }
            }
        }

        public static void AssertEqual<T>(T value, T expected, String message = null)
        {
            // When both arguments are arrays, an element-wise comparison replaces Object.Equals,
            // which would compare only references. The sort option is left false.
            if (value is Array arr && expected is Array expectedArr)
            {
                AssertArraysEqual(arr, expectedArr, message: message);
                return;
            }

            // Object.Equals handles nulls and boxed values, so AssertEqual(3, 3) passes.
            // AssertEqual(4, 3) fails with a default message of the form "Expected 3, but got 4",
            // with both values formatted by CultureHelper.
            Assert(Object.Equals(value, expected), message ?? "Expected " + CultureHelper.ConvertToDisplayText(expected) + ", but got " + CultureHelper.ConvertToDisplayText(value));
        }

        public static void AssertArraysEqual(System.Array value, System.Array expected, bool sort = false, string message = null)
        {
            // Both display strings are built before the comparison, even when it passes. Null
            // elements print as nothing, e.g. {1, null, 3} shows as "[1, , 3]".
            string actualString = $"[{string.Join(", ", (from object val in value select val?.ToString()).ToArray())}]";
            string expectedString = $"[{string.Join(", ", (from object val in expected select val?.ToString()).ToArray())}]";
            // A message supplied by the caller replaces the default text entirely, so the array
            // contents are then not shown.
            string messageString = message ?? $"Actual and expected arrays are different. Actual: {actualString}, Expected: {expectedString}";
            Assert(ArrayUtilities.AreArraysEqualWithSorting(value, expected, sort, true), messageString);
        }

        public static void AssertException(Action action, string message)
        {
            AssertException(action, null, message);
        }

        public static void AssertException(Action action, Type exceptionType = null, string message = null)
        {
            try
            {
                action();
                // This line is reached only if the action returned normally. The marker exception
                // is caught just below, which lets the no-throw case be told apart from a real
                // exception.
                throw new LoggedException("THROWN_ON_PURPOSE");
            }
            catch (Exception e)
            {
                // The marker turns into a FrameworkAssertion from AssertAlways, which escapes the
                // catch block. As a result, the type check below never runs for an action that did
                // not throw.
                if (e.Message == "THROWN_ON_PURPOSE")
                {
                    AssertAlways(message ?? "Should have thrown exception");
                }

                if (exceptionType != null)
                {
                    // The types must match exactly. For example, an ArgumentNullException does not
                    // satisfy an exceptionType of ArgumentException, because GetType returns the
                    // concrete type.
                    AssertEqual(e.GetType(), exceptionType);
                }
            }
        }

        public static void AssertHaveLength<T>(IEnumerable<T> items, int expectedLength)
        {
            // Count() runs once for the comparison and once for the message, so a lazy sequence is
            // enumerated twice. For example, three items against an expected length of 2 fails
            // with "Expected collection length is 2, however got 3".
            AssertEqual(items.Count(), expectedLength, $"Expected collection length is {expectedLength}, however got {items.Count()}");
        }
    }

    /// <summary>
    /// Thrown by every failing assertion helper above.
    /// </summary>
    public class FrameworkAssertion : Exception
    {
        public FrameworkAssertion() { }
        public FrameworkAssertion(string message) : base(message) { }
    }

    public class FrameworkTestMissing : Exception
    {
        public FrameworkTestMissing() { }
        public FrameworkTestMissing(string message) : base(message) { }
    }

    /// <summary>
    /// Groups failures from several browser runs. BrowserNames is not set by any constructor, only
    /// through its setter.
    /// </summary>
    public class FrameworkSeleniumMultipleException : Exception
    {
        public FrameworkSeleniumMultipleException() { }
        public FrameworkSeleniumMultipleException(string message) : base(message) { }

        public FrameworkSeleniumMultipleException(string message, FrameworkSeleniumTestException[] exceptions) : base(message)
        {
            Exceptions = exceptions;
        }

        public FrameworkSeleniumTestException[] Exceptions { get; set; }
        public string[] BrowserNames { get; set; }
    }

    public class FrameworkSeleniumTestException : Exception
    {
        public FrameworkSeleniumTestException() { }
        public FrameworkSeleniumTestException(string message) : base(message) { }
        public FrameworkSeleniumTestException(string message, Exception exception) : base(message, exception) { }
        /// <summary>
        /// Records which browser the failure came from, alongside the inner exception.
        /// </summary>
        public FrameworkSeleniumTestException(string message, Exception exception, string browserName) : base(message, exception)
        {
            BrowserName = browserName;
        }

        public string BrowserName { get; set; }
    }

    /// <summary>
    /// Determines the categories of unit test.
    /// </summary>
    public class FrameworkUnitTestCategoryAttribute : Attribute
    {
        private String[] categories;

        public FrameworkUnitTestCategoryAttribute(params String[] categories)
        {
            // Stored as given, so an explicit null stays null. FrameworkUnitTestResult.Categories
            // guards against that with a null-coalescing fallback.
            this.categories = categories;
        }

        public String[] Categories
        {
            get { return categories; }
        }
    }
}
