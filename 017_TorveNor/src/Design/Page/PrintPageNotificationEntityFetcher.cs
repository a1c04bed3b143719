/*
 * Builds a fresh notification entity on every call, using the id itself as its Url and ignoring
 * the type.
 */
namespace TorveNor.Design.Page;

using TorveNor.ServiceLayer;
using System;

public class PrintPageNotificationEntityFetcher : IPlatformEntityFetcher
{
    public IPlatformEntity GetPlatformEntity(string id, Type type)
    {
        return new PrintPageNotificationEntity()
        {
            Url = id
        };
    }
}
