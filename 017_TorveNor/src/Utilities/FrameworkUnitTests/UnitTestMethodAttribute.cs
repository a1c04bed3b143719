/*
 * Attributes that mark unit test methods and give their order in the class, expected duration in
 * milliseconds and whether the test leaves data unchanged, plus plain marker attributes for setup,
 * teardown and exclusion.
 */
using System;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    public class UnitTestMethodAttribute : Attribute
    {
        private int orderInClass = 0;
        /// <summary>
        /// Backs ExpectedTimeMilliseconds and starts at 0.
        /// </summary>
        private int expectedTime;
        private bool doesNotChangeData = false;


        public int OrderInClass { get => orderInClass; set => orderInClass = value; }
        public int ExpectedTimeMilliseconds { get => expectedTime; set => expectedTime = value; }

        public bool DoesNotChangeData { get => doesNotChangeData; set => doesNotChangeData = value; }
    }

    /// <summary>
    /// A test method with the text of what it checks.
    /// </summary>
    public class TestMethodAttribute : UnitTestMethodAttribute
    {
        /// <summary>
        /// Keeps the base defaults and adds only the read-only Description.
        /// </summary>
        public TestMethodAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public class UnitTestSetupMethodAttribute : Attribute
    {
    }

    public class UnitTestTeardownMethodAttribute : Attribute
    {
    }

    public class UnitTestExcludeAttribute : Attribute
    {
    }
}
