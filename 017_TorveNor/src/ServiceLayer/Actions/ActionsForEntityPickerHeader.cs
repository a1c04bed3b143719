/*
 * Offers one favorite-editing action for the entity named by FavoriteReferenceId and applies the
 * user's choice through FavoritesManager. GetEntityActions checks whether that id is already a
 * favorite. If it is not, it fetches the entity header and builds an "Add" action preset to all
 * users. If it is, it builds an "Edit" action prefilled from the stored favorite. Either action
 * sends its OK result to SaveFavorite, which removes the favorite or saves it as a personal,
 * global or session favorite according to the chosen type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions;

[DataContract]
public class ActionsForEntityPickerHeader : IPlatformEntity
{
    /// <summary>
    /// Must be set before GetEntityActions runs; it serves as both the favorite reference id and
    /// the entity id for the folder lookup.
    /// </summary>
    public string FavoriteReferenceId { get; set; }
    
    public FavoriteReferenceType ReferenceType => FavoriteReferenceType.Entity;

    public string GetEntityShortName()
    {
        // Splits the runtime type name at camel-case boundaries, so a subclass reports its own
        // name.
        return StringUtils.SplitCamelCaseString(GetType().Name, false);
    }
    public string GetEntityDescription()
    {
        return GetType().FullName;
    }

    public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
    {
        List<BaseActionType> types1 = new List<BaseActionType>();
        // Either branch adds exactly one action, so the returned array always has one element.
        if (!FavoritesManager.IsFavorite(ReferenceType, FavoriteReferenceId, null))
        {
            var entityHeader = FolderService.Instance.GetEntityByID(userContext, FavoriteReferenceId);
            
            // A missing entity throws here instead of returning an empty action list.
            if (entityHeader == null)
            {
                throw new InvalidOperationException("EntityHeader is not found for favorite reference id: " + FavoriteReferenceId);
            }
            
            string name = entityHeader.EntityName;
            // The reference id type is derived from the fetched header, while the edit branch
            // reuses the one stored on the favorite.
            string referenceIdTypeForEntity = FavoritesManager.GetReferenceIdTypeForEntity(entityHeader);
            EditObjectAction editObjectAction = new EditObjectAction(typeof (EditFavoritesAction), "Add Favorite", "", "Add " + ReferenceType.ToString() + " Favorite", new EditFavoritesAction(name, FavoriteReferenceId, ReferenceType, FavoriteType.ForAllUsers, referenceIdTypeForEntity), (SetValueDelegate) null, new SetValueDelegate(SaveFavorite));
            editObjectAction.OkActionName = "ADD FAVORITE";
            editObjectAction.CancelActionName = null;
            EditObjectAction action = editObjectAction;
            types1.Add(action);

        }
        else
        {
            Favorite favorite = FavoritesManager.GetFavorite(ReferenceType, FavoriteReferenceId, null);
            // Prefills the stored override name, favorite type and reference id type, so saving
            // without changes writes back the same values.
            EditObjectAction editObjectAction = new EditObjectAction(typeof (EditFavoritesAction), "Edit Favorite", "", "Edit " + ReferenceType.ToString() + " Favorite", new EditFavoritesAction(favorite.OverrideName, FavoriteReferenceId, ReferenceType, favorite.FavoriteType, favorite.ReferenceIdType), (SetValueDelegate) null, new SetValueDelegate(SaveFavorite));
            editObjectAction.OkActionName = "SAVE FAVORITE";
            editObjectAction.CancelActionName = null;
            EditObjectAction action = editObjectAction;
            
            types1.Add(action);
        }
        return types1.ToArray();
    }
    
    private void SaveFavorite(AbstractUserContext usercontext, object obj)
    {
        // The object is expected to be the EditFavoritesAction given to the EditObjectAction; any
        // other type throws InvalidCastException.
        EditFavoritesAction editFavoritesAction = (EditFavoritesAction) obj;
        if (editFavoritesAction.TypeOfFavorite == FavoriteType.None)
        {
            // Choosing None removes the favorite, and when no favorite exists the method returns
            // without calling remove.
            if (!FavoritesManager.IsFavorite(editFavoritesAction.Type, editFavoritesAction.ReferenceId,
                    editFavoritesAction.ReferenceIdType))
            {
                return;
            }

            FavoritesManager.RemoveAsFavorite(editFavoritesAction.Type, editFavoritesAction.ReferenceId,
                editFavoritesAction.ReferenceIdType, true);
        }
        else if (editFavoritesAction.TypeOfFavorite == FavoriteType.ForMe)
        {
            FavoritesManager.SaveAsPersonalFavorite(editFavoritesAction.Type, editFavoritesAction.ReferenceId,
                editFavoritesAction.OverrideName, editFavoritesAction.ReferenceIdType, 0, false);
        }
        else if (editFavoritesAction.TypeOfFavorite == FavoriteType.ForAllUsers)
        {
            FavoritesManager.SaveAsGlobalFavorite(editFavoritesAction.Type, editFavoritesAction.ReferenceId,
                editFavoritesAction.OverrideName, editFavoritesAction.ReferenceIdType, null, 0, false);
        }
        else
        {
            // Every FavoriteType value other than None, ForMe and ForAllUsers falls through to a
            // session favorite.
            FavoritesManager.SaveToSessionFavorite(editFavoritesAction.Type, editFavoritesAction.ReferenceId,
                editFavoritesAction.OverrideName, editFavoritesAction.ReferenceIdType, 0, false);
        }
    }
}
