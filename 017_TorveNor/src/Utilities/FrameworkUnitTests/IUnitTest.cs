namespace TorveNor.Utilities.FrameworkUnitTests
{
    /// <summary>
    /// Marks a class as a native framework unit test: the unit test controller finds the classes
    /// that implement it and runs their public test methods, with the setup and teardown methods
    /// their attributes mark.
    /// </summary>
    public interface IUnitTest
    {
    }
}
