/*
 * Extends the action handler so one action can run against a set of entities in one call.
 */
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
using TorveNor.Utilities.Messaging;

namespace NorbeTix.UI.Actions.Interfaces
{
    public interface IMultipleActionHandler : IActionHandler
    {
        /// <summary>
        /// Takes an array of entity descriptors in place of one id and type name; the single folder
        /// id covers the whole call.
        /// </summary>
        void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID);
    }
}
