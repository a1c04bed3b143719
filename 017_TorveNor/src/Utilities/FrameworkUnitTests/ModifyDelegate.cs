using TorveNor.Data.ORMapper;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    /// <summary>
    /// Abort stops the unit test, while Continue lets it go on.
    /// </summary>
    public enum UnitTestDelegateResult
    {
        Abort,
        Continue
    }

    /// <summary>
    /// Defines a hook that can be called when the Basic Unit Test saves an object.
    /// </summary>
    /// <param name="entity">The entity being modified.</param>
    /// <param name="changeType">The type of change being made to the object.</param>
    /// <returns></returns>
    public delegate UnitTestDelegateResult ModifyDelegate(IORMEntity entity, UnitTestChangeType changeType);
}
