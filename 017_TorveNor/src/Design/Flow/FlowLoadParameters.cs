/*
 * Bundles the options used when loading a flow by id; the defaults use the cache and throw when
 * the flow is missing.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;

namespace TorveNor.Design.Flow
{
    public record FlowLoadParameters(string FlowId,
                                     bool ReturnNewOnEmptyConfiguration = false,
                                     bool UseCached = true,
                                     bool ReturnIamEditing = false,
                                     bool ThrowErrorIfNotFound = true);
}
