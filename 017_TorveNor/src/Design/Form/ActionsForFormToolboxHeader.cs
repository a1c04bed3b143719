/*
 * Offers a single favorites action for a form or page control id. The header checks whether the id
 * is already a favorite for its reference type and builds either an Add Favorite or an Edit
 * Favorite dialog. Both dialogs edit an EditFavoritesAction and hand it to SaveFavorite, which
 * removes the favorite or saves it personally, globally or to the session, depending on the chosen
 * favorite type. The page subclass only overrides the reference type, so every favorites call made
 * through it uses PageControl instead of FormControl.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Form
{
    [DataContract]
    public class ActionsForFormToolboxHeader : IPlatformEntity
    {
        /// <summary>
        /// Set by the fetchers. It is used both as the favorites key and as the configuration
        /// storage id looked up for the Add dialog's default name.
        /// </summary>
        public string FavoriteReferenceId { get; set; }

        public virtual FavoriteReferenceType ReferenceType
        {
            get
            {
                return FavoriteReferenceType.FormControl;
            }
        }

        #region Implementation of IPlatformEntity

        public string GetEntityShortName()
        {
            return StringUtils.SplitCamelCaseString(this.GetType().Name);
        }

        public string GetEntityDescription()
        {
            return this.GetType().FullName;
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> result = new List<BaseActionType>();

            // The Add dialog uses the id type computed here. The Edit dialog instead reuses the id
            // type stored on the existing favorite.
            string iDType = FavoritesManager.GetReferenceIdType(this.ReferenceType);
            if (!FavoritesManager.IsFavorite(this.ReferenceType, this.FavoriteReferenceId))
            {
                // A new favorite takes its default name from the stored element registration.
                // Without a registration no action can be built, so an InvalidOperationException
                // is thrown instead of returning an empty array.
                ElementRegistration retFavorite = ConfigurationStorageService.GetInternal(userContext, this.FavoriteReferenceId, false);
                if (retFavorite == null)
                    throw new InvalidOperationException("EntityHeader is not found for favorite reference id: " + this.FavoriteReferenceId);

                // The dialog starts with ForMe selected and CancelActionName set to null. On OK,
                // SaveFavorite receives the edited EditFavoritesAction as its object argument.
                result.Add(new EditObjectAction(typeof(EditFavoritesAction), "Add Favorite", "", "Add " + this.ReferenceType.ToString() + " Favorite", new EditFavoritesAction(retFavorite.EntityName, this.FavoriteReferenceId, this.ReferenceType, FavoriteType.ForMe, iDType), null, SaveFavorite) { OkActionName = "SAVE FAVORITE", CancelActionName = null });
            }
            else
            {
                Favorite currentSettings = FavoritesManager.GetFavorite(this.ReferenceType, this.FavoriteReferenceId, iDType);
                result.Add(new EditObjectAction(typeof(EditFavoritesAction), "Edit Favorite", "", "Edit " + this.ReferenceType.ToString() + " Favorite", new EditFavoritesAction(currentSettings.OverrideName, this.FavoriteReferenceId, this.ReferenceType, currentSettings.FavoriteType, currentSettings.ReferenceIdType), null, SaveFavorite) { OkActionName = "SAVE FAVORITE", CancelActionName = null });
            }

            return result.ToArray<BaseActionType>();
        }
        private void SaveFavorite(AbstractUserContext usercontext, object obj)
        {
            EditFavoritesAction toSave = (EditFavoritesAction)obj;

            // None means the favorite was cleared. Choosing None for an id that is not a favorite
            // returns early and changes nothing.
            if (toSave.TypeOfFavorite == FavoriteType.None)
            {
                if (!FavoritesManager.IsFavorite(toSave.Type, toSave.ReferenceId, toSave.ReferenceIdType))
                    return;

                FavoritesManager.RemoveAsFavorite(toSave.Type, toSave.ReferenceId, toSave.ReferenceIdType, true);
            }
            else if (toSave.TypeOfFavorite == FavoriteType.ForMe)
            {
                FavoritesManager.SaveAsPersonalFavorite(toSave.Type, toSave.ReferenceId, toSave.OverrideName, toSave.ReferenceIdType);
            }
            else if (toSave.TypeOfFavorite == FavoriteType.ForAllUsers)
            {
                FavoritesManager.SaveAsGlobalFavorite(toSave.Type, toSave.ReferenceId, toSave.OverrideName, toSave.ReferenceIdType);
            }
            else
            {
                // Any favorite type other than None, ForMe or ForAllUsers falls through to a
                // session favorite.
                FavoritesManager.SaveToSessionFavorite(toSave.Type, toSave.ReferenceId, toSave.OverrideName, toSave.ReferenceIdType);
            }
        }

        #endregion Implementation of IPlatformEntity
    }


    [DataContract]
    public class ActionsForPageToolboxHeader : ActionsForFormToolboxHeader
    {
        public override FavoriteReferenceType ReferenceType
        {
            get
            {
                return FavoriteReferenceType.PageControl;
            }
        }
    }
}
