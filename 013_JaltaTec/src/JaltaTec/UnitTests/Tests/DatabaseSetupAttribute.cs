using System;

namespace JaltaTec.UnitTests.Tests
{
    /// <summary>
    /// Names the state of the database a test expects before it runs (e.g. "BeforeClearOnlyAll"). It only
    /// marks the test: the platform's test runner runs the test as it runs the others.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class DatabaseSetupAttribute : Attribute
    {
        public DatabaseSetupAttribute(string setup)
        {
            Setup = setup;
        }

        public string Setup { get; }
    }
}
