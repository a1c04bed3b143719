/*
 * Data-contract entity whose only serialized state is a URL, exposed through a single action that
 * opens it.
 */
namespace TorveNor.Design.Page;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Runtime.Serialization;

[DataContract]
public class PrintPageNotificationEntity : IPlatformEntity
{
    /// <summary>
    /// Only this property is serialized; the short name and description are constants.
    /// </summary>
    [DataMember]
    public string Url { get; set; }

    public string GetEntityShortName()
    {
        return "Print Page Notification Entity";
    }

    public string GetEntityDescription()
    {
        return "Print Page Notification Entity";
    }

    public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
    {
        // Exactly one action is returned whatever the context or requested types, and Url is
        // passed as it stands, so a null Url reaches the action too.
        return new List<BaseActionType>
            {
                new OpenUrlAction("Open Exported Page", "Open Exported Page", "", Url)
            }.ToArray();
    }
}
