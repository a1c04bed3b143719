/*
 * Lists two application states: Release (0) and Draft (1).
 */
using Newtonsoft.Json;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.RESTServices;

namespace Decisions.DesignerRepository
{
    public enum ApplicationState
    {
        Release,
        Draft
    }
}
