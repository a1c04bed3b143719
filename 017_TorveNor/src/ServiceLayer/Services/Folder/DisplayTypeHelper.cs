using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Maps the display type of a user's client to the action types whose handlers that client
    /// can run. An unknown display type is taken as the HTML portal.
    /// </summary>
    public static class DisplayTypeHelper
    {
        public static EntityActionType[] ConvertDisplayTypeToEntityActionType(DisplayType displayType)
        {
            switch (displayType)
            {
                case DisplayType.Silverlight:
                    return new[] { EntityActionType.Silverlight };
                case DisplayType.HtmlWithSilverlight:
                    return new[] { EntityActionType.Mvc, EntityActionType.Silverlight };
                case DisplayType.HtmlMobile:
                    return new[] { EntityActionType.MvcMobile };
                case DisplayType.HtmlTablet:
                    return new[] { EntityActionType.MvcTablet };
                default:
                    return new[] { EntityActionType.Mvc };
            }
        }
    }
}
