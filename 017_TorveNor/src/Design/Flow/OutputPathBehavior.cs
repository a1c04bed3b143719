namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Contexts in which an output path may be taken: production, debugger, unit tests or the
    /// designer.
    /// </summary>
    public enum OutputPathBehavior
    {
        InProduction,
        InDebugger,
        InUnitTests,
        InDesigner
    }
}
