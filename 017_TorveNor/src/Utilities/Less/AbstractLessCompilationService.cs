using System.Collections.Generic;

namespace TorveNor.Utilities.Less
{
    /// <summary>
    /// The implementation of the formal method to create an enumerable to compute the compress of a less file.
    /// </summary>
    public delegate IEnumerable<string> CompilationDelegate();
    /// <summary>
    /// The formal method for creating an implementation of how to apply/implement compression for less files.
    /// </summary>
    /// <param name="input">The less input to compress.</param>
    /// <returns></returns>
    public delegate CompilationDelegate CompilationFactoryDelegate(string input);
}
