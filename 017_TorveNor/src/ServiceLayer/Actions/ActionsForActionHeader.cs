/*
 * Offers and saves the favorite settings for one action, identified by its reference id.
 * GetEntityActions asks FavoritesManager whether the action is already a favorite and returns a
 * single edit dialog action carrying an EditFavoritesAction, filled with defaults or with the
 * stored favorite. When the user confirms, the dialog calls SaveFavorite, which passes the edited
 * settings back to FavoritesManager according to the chosen favorite type. FavoriteReferenceId
 * must be set before either call.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions;

[DataContract]
public class ActionsForActionHeader : IPlatformEntity
{
    /// <summary>
    /// The action reference id, "Name:Category:SubCategory:type" (see
    /// ActionHeader.BuildActionReferenceId).
    /// </summary>
    public string FavoriteReferenceId { get; set; }

    /// <summary>
    /// Fixed, so every favorite this class reads or writes is of the Action reference type.
    /// </summary>
    public FavoriteReferenceType ReferenceType => FavoriteReferenceType.Action;

    public string GetEntityShortName()
    {
        // The short name is the runtime class name passed through
        // StringUtils.SplitCamelCaseString, so a subclass reports its own name.
        return StringUtils.SplitCamelCaseString(GetType().Name, false);
    }
    public string GetEntityDescription()
    {
        return GetType().FullName;
    }

    /// <summary>
    /// Always returns exactly one action. It is Add when the action is not yet a favorite, and
    /// Edit otherwise.
    /// </summary>
    public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
    {
        List<BaseActionType> result = new List<BaseActionType>();
        if (!FavoritesManager.IsFavorite(ReferenceType, FavoriteReferenceId, null))
        {
            // A new favorite takes the action's own name, the first part of the reference id.
            string name = FavoriteReferenceId.Split(':')[0];
            // A new favorite defaults to being shared with all users and has no reference id type.
            // SaveFavorite is the second delegate and runs on confirm.
            EditObjectAction editObjectAction = new EditObjectAction(typeof (EditFavoritesAction), "Add Favorite", "", "Add " + ReferenceType.ToString() + " Favorite", new EditFavoritesAction(name, FavoriteReferenceId, ReferenceType, FavoriteType.ForAllUsers, null), (SetValueDelegate) null, new SetValueDelegate(SaveFavorite));
            editObjectAction.OkActionName = "ADD FAVORITE";
            editObjectAction.CancelActionName = null;
            result.Add(editObjectAction);
        }
        else
        {
            // Fills the dialog with the stored override name, favorite type and reference id type,
            // so saving without changes writes the same settings back.
            Favorite favorite = FavoritesManager.GetFavorite(ReferenceType, FavoriteReferenceId, null);
            EditObjectAction editObjectAction = new EditObjectAction(typeof (EditFavoritesAction), "Edit Favorite", "", "Edit " + ReferenceType.ToString() + " Favorite", new EditFavoritesAction(favorite.OverrideName, FavoriteReferenceId, ReferenceType, favorite.FavoriteType, favorite.ReferenceIdType), (SetValueDelegate) null, new SetValueDelegate(SaveFavorite));
            editObjectAction.OkActionName = "SAVE FAVORITE";
            editObjectAction.CancelActionName = null;
            result.Add(editObjectAction);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Dispatches on the chosen favorite type. None removes the favorite, ForMe stores it for this
    /// user, and ForAllUsers stores it for everyone.
    /// </summary>
    private void SaveFavorite(AbstractUserContext usercontext, object obj)
    {
        // obj is the EditFavoritesAction the dialog edited; any other type makes this cast throw
        // InvalidCastException.
        EditFavoritesAction editFavoritesAction = (EditFavoritesAction) obj;
        if (editFavoritesAction.TypeOfFavorite == FavoriteType.None)
        {
            // Choosing None removes only an existing favorite; if the action is not stored, the
            // method returns without calling the manager.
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
            // Any FavoriteType value other than None, ForMe or ForAllUsers falls through to a
            // session favorite.
            FavoritesManager.SaveToSessionFavorite(editFavoritesAction.Type, editFavoritesAction.ReferenceId,
                editFavoritesAction.OverrideName, editFavoritesAction.ReferenceIdType, 0, false);
        }
    }
}
