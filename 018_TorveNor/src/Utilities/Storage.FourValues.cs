using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Adds a fourth writable value on top of the three held by the base classes, in order.
    /// </summary>
    public class Storage<T1, T2, T3, T4> : Storage<T1, T2, T3> //this is used to collect multiple sources without naming each one
    {
        [WritableValue]
        public T4 Forth { get; set; }
        public Storage(T1 first, T2 second, T3 third, T4 forth)
            : base(first, second, third)
        {
            this.Forth = forth;
        }
    }
}
