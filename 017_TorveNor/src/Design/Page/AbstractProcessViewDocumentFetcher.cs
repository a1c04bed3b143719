/*
 * Resolves ids for AbstractProcessViewDocument once Initialize registers it: a process-document
 * lookup is tried first, and a URL lookup is used only when that yields null.
 */
namespace TorveNor.Design.Page;
using TorveNor.ServiceLayer;
using System;

public class AbstractProcessViewDocumentFetcher : IPlatformEntityFetcher, IInitializable
{
    public IPlatformEntity GetPlatformEntity(string id, Type type)
    {
        IPlatformEntity result = new ProcessDocumentFetcher().GetPlatformEntity(id, type);
        // A non-null document match wins, and the URL fetcher is then never consulted.
        if (!(result is null))
        {
            return result;
        }
        return new ProcessViewURLFetcher().GetPlatformEntity(id, type);
    }

    public void Initialize()
    {
        PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(AbstractProcessViewDocument), this);
    }
}
