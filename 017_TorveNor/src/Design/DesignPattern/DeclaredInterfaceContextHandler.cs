/*
 * Resolves a mapping context to the entity whose id is the context's element id.
 */
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.DesignPattern
{
    public class DeclaredInterfaceContextHandler : IMappingContextHandler
    {
        public object GetFromContext(MappingContext context)
        {
            return AbstractEntity.GetEntityById(context.ElementId);
        }
    }
}
