using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Adds a third writable value on top of the first two held by the base classes.
    /// </summary>
    public class Storage<T1, T2, T3> : Storage<T1, T2> //this is used to collect multiple sources without naming each one
    {
        [WritableValue]
        public T3 Third { get; set; }
        public Storage(T1 first, T2 second, T3 third)
            : base(first, second)
        {
            this.Third = third;
        }
    } 
}
