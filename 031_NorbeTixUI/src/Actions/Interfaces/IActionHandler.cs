/*
 * Contract for objects that run a UI action against one entity, then announce completion or a
 * layout size change through events; a notification message can be read or set on the handler.
 */
using System;
using NorbeTix.UI.Core;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System.Windows;

using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Controls.PropertyGrid;
using TorveNor.Utilities;
using TorveNor.Utilities.Messaging;

namespace NorbeTix.UI.Actions.Interfaces
{
    /// <summary>
    /// Receives the handler whose layout changed, together with its new width and height.
    /// </summary>
    public delegate void ActionLayoutResizeEvent(IActionHandler handler, int width, int height);

    /// <summary>
    /// Summary description for IActionHandler
    /// </summary>
    public interface IActionHandler
    {
        /// <summary>
        /// Targets one entity, given by its id and type name, within the given folder.
        /// </summary>
        void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID);

        event Action<IActionHandler> ExecutionCompleted;
        event ActionLayoutResizeEvent LayoutResized;
        
        ActionMessage NotificationMessage { get; set; }
    }
}
