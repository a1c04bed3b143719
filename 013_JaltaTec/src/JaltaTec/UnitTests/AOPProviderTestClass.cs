/*
 * Declares test hooks that run before, after and on exception, at both method and class level. An
 * implementer also holds an AOPFlag, which it reports through GetCurrentState and changes through
 * SetCurrentState.
 */
namespace JaltaTec.UnitTests
{
    public enum AOPFlag
    {
        None,
        BeforeMethod,
        AfterMethod,
        OnExceptionMethod,
        BeforeClass,
        AfterClass,
        OnExceptionClass
    }

    public interface ITestMethodAOP
    {
        void testBefore();
        void testAfter();
        void testException();
    }

    public interface ITestAOP : ITestMethodAOP
    {
        void testClassBefore();
        void testClassAfter();
        void testClassException();
        AOPFlag GetCurrentState();
        void SetCurrentState(AOPFlag flag);
    }
}
