/*
 * Typed data source base that passes typeof(T) and false to its base constructor.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report
{
    [Writable]
    public abstract class ObjectCustomDataSource<T> : DynamicObjectCustomDataSource
    {
        protected ObjectCustomDataSource() : base(typeof(T), false)
        {
        }
    }
}
