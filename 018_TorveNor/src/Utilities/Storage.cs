using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Unnamed value holder; each [WritableValue] property is written by the configuration storage.
    /// </summary>
    [Writable]
    public class Storage<T1> //this is used to collect multiple sources without naming each one
    {
        [WritableValue]
        public T1 First { get; set; }
        public Storage(T1 first)
        {
            this.First = first;
        }
    }
}
