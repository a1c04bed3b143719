namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Contexts in which an output path may be taken: production, debugger or unit tests.
    /// </summary>
    public enum OutputPathBehavior
    {
        InProduction,
        InDebugger,
        InUnitTests
    }
}
