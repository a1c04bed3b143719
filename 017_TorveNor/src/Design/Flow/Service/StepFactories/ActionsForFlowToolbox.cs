/*
 * Gives a flow toolbox step a favorites action. ActionsForFlowToolboxFetcher splits an id of the
 * form flowsessionid|elementregid into an ActionsForFlowToolboxHeader. Its GetEntityActions loads
 * the flow for that session and the element registration, then offers "Add Favorite" when the step
 * is not yet a favorite, or "Edit Favorite" filled in from the stored favorite; both save through
 * SaveFavorite.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    [DataContract]
    public class ActionsForFlowToolboxHeader : IPlatformEntity
    {
        public string FavoriteReferenceId { get; set; }
        public string FlowSessionId { get; set; }
        /// <summary>
        /// Always Step, so the favorite lookups below use the step reference type.
        /// </summary>
        public FavoriteReferenceType ReferenceType { get { return FavoriteReferenceType.Step; } }
        public string GetEntityShortName()
        {
            // The short name comes from the runtime type name with its camel case split into
            // words.
            return StringUtils.SplitCamelCaseString(this.GetType().Name, false);
        }

        public string GetEntityDescription()
        {
            return this.GetType().FullName;
        }
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            System.Collections.Generic.List<BaseActionType> result = new System.Collections.Generic.List<BaseActionType>();

            Flow flowFromSession = BaseEditService<Flow, FlowStep>.GetFlowFromSession(FlowSessionId);
            ElementRegistration reg = TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistrationUtils.Fetch(FavoriteReferenceId);
            // Derived from the registration and the session's flow; used both to create a new
            // favorite and to look up an existing one.
            string referenceTypeId = FavoritesManager.GetReferenceIdTypeForFlowStep(reg, flowFromSession);

            if (!FavoritesManager.IsFavorite(ReferenceType, FavoriteReferenceId))
            {
                // A new favorite starts with the registration's entity name and
                // FavoriteType.ForMe.
                result.Add(new EditObjectAction(typeof(EditFavoritesAction),
                    "Add Favorite",
                    string.Empty, //Actiontype
                    "Add "+ReferenceType.ToString() + " Favorite",
                    new EditFavoritesAction(reg.EntityName, FavoriteReferenceId, ReferenceType, FavoriteType.ForMe, referenceTypeId),
                    null,
                    this.SaveFavorite)
                {
                    OkActionName = "SAVE FAVORITE",
                    CancelActionName = null
                });
            }
            else
            {
                // The stored favorite's override name, type and reference id type fill in the edit
                // dialog.
                Favorite fav = FavoritesManager.GetFavorite(ReferenceType, FavoriteReferenceId, referenceTypeId);
                result.Add(new EditObjectAction(typeof(EditFavoritesAction),
                    "Edit Favorite",
                    string.Empty, //Actiontype
                    "Edit " + ReferenceType.ToString() + " Favorite",
                    new EditFavoritesAction(fav.OverrideName, FavoriteReferenceId, ReferenceType, fav.FavoriteType, fav.ReferenceIdType),
                    null,
                    this.SaveFavorite)
                {
                    OkActionName = "SAVE FAVORITE",
                    CancelActionName = null
                });
            }
            return result.ToArray();
        }
        /// <summary>
        /// Runs when the dialog is confirmed; obj is cast to EditFavoritesAction to get the
        /// favorite to store.
        /// </summary>
        void SaveFavorite(AbstractUserContext usercontext, Object obj)
        {
            FavoritesManager.SetFavorite(((EditFavoritesAction)obj).GetFavoriteReturn());
        }
    }

    public class ActionsForFlowToolboxFetcher : IPlatformEntityFetcher
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // Exactly one '|' is accepted. Example: "s1|r9" gives session s1 and reference r9,
            // while "s1" or "a|b|c" throws.
            var split = id.Split('|');
            if (split.Length != 2) throw new LoggedException("Have to send in the flowsessionid|elementregid");
            return new ActionsForFlowToolboxHeader()
            {
                FlowSessionId = split.FirstOrDefault(),
                FavoriteReferenceId = split.LastOrDefault()
            };
        }
    }
}
