namespace RealTimeCompile
{
    /// <summary>
    /// A type of the compiler's own assembly: AssemblyHandling answers a name it cannot find with
    /// the assembly that holds it.
    /// </summary>
    public class Test
    {
    }
}
