/*
 * Serves as the writable base for references that produce a value on demand through GetValue. The
 * protected constructor means only subclasses create instances.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Mapping
{
    [Writable]
	public abstract class AbstractDataReference
	{
        protected AbstractDataReference() {}
		
        public abstract object GetValue();
	}
}
