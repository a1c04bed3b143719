/*
 * Applies one group action to a fixed set of entities when the menu item is clicked. Inside the
 * delegate given to SilverDispatcher.StartSafeThread, it asks the folder service for an action
 * that matches the specified group action and the entities. If none comes back, an error dialog
 * names the action and its category. Otherwise each returned entity is turned into an
 * EntityActionInfo, and these go with the action to ActionHelper.ExecuteMultipleCommand through
 * SilverDispatcher.Send.
 */
using System;
using System.Linq;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.SL;

namespace NorbeTix.UI.Actions
{
    public class SpecifiedGroupActionMenuItem : Controls.ContextMenuItem
    {
        private readonly SpecifiedGroupAction _specifiedGroupAction;
        private readonly EntityTypeAndId[] _entityTypeAndIds;

        public SpecifiedGroupActionMenuItem( SpecifiedGroupAction specifiedGroupAction, EntityTypeAndId[] entityTypeAndIds )
        {
            _specifiedGroupAction = specifiedGroupAction;
            _entityTypeAndIds = entityTypeAndIds;
        }

        protected override void Clicked()
        {
            SilverDispatcher.StartSafeThread(
                () =>
                    {
                        var folderClient = FolderService.Instance;

                        // Only actions that run in this client are asked for; a single action is
                        // applied to every selected entity at once.
                        var action = folderClient.GetActionBySpecifiedGroupAction(
                            SilverServices.Context,
                            new[] { TorveNor.ServiceLayer.Actions.EntityActionType.Silverlight },
                            _entityTypeAndIds,
                            _specifiedGroupAction );

                        if( action == null )
                        {
                            UI.Dialogs.MessageDialog.Error( string.Format( "Action {{Name:'{0}', Category:'{1}'}} is not valid on selected entites", _specifiedGroupAction.Name, _specifiedGroupAction.Category ) );
                            return;
                        }

                        SilverDispatcher.Send( () =>
                        {
                            // The entities passed here are the ones returned with the action, not
                            // the constructor's array, so the service result decides which
                            // entities the command runs on.
                            ActionHelper.ExecuteMultipleCommand(
                            action.Action,
                            SilverServices.Context,
                            action.Entities.Select( x => ActionMessageUtils.BuildEntityActionInfo( x.EntityFolderId, x.EntityTypeName, x.EntityId, x.ActionUniqueName ) ).ToArray(), null );
                        }
                        );
                    } );
        }
    }
}
