using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Adds a second writable value; the first is kept and written by the base Storage.
    /// </summary>
    public class Storage<T1, T2> : Storage<T1> //this is used to collect multiple sources without naming each one
    {
        [WritableValue]
        public T2 Second { get; set; } 
        public Storage(T1 first, T2 second)
            : base(first)
        {
            this.Second = second;
        }
    } 
}
