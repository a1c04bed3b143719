namespace RealTimeCompile
{
    /// <summary>
    /// A type of the compiler's own assembly: AssemblyHandling answers a request for that
    /// assembly's own name with the assembly that holds it.
    /// </summary>
    public class Test
    {
    }
}
