/*
 * Single-method handler that produces a value from a MappingContext; the result is typed object,
 * so callers must cast it.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Flow.Mapping.SelectValue;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service;

public interface IMappingContextHandler
{
	object GetFromContext(MappingContext context);
}
