/*
 * Keeps favorites at three levels: session-only favorites held in memory per client event session,
 * personal favorites stored with the current account id, and global favorites stored with an empty
 * user id. Lookups check the session list first, then the cached stored Favorite rows, with
 * personal favorites ahead of global ones. SetFavorite is the main write path: it checks admin
 * rights for global favorites, fills in a default reference id type, deletes matching favorites,
 * and then calls one save method, which sends its own client event. Reference id type strings
 * start with the full name of ElementRegistration and add pipe-separated parts, and
 * RegisterDefaultFavorites uses this format to seed global favorites for built-in flow steps. The
 * static sessionFavorites cache is shared by every method that reads or writes session favorites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.CoreSteps.DataBase;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Agent;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services
{
    /// <summary>
    /// Used for managing global and user type favorites.
    /// </summary>
    public static class FavoritesManager
    {
        /// <summary>
        /// contains session favorites lists with keys "CvSessionId"
        /// </summary>
        private static TimeBoundCache<string, List<Favorite>> sessionFavorites =
            new TimeBoundCache<string, List<Favorite>>(TimeSpan.FromMinutes(60), TimeSpan.FromMinutes(60));

        /// <summary>
        /// Suffixes added after a "|" to the full name of ElementRegistration in
        /// GetReferenceIdType, giving the default reference id type for form controls and page
        /// controls.
        /// </summary>
        private const string FormRegistrationSuffix = "FormElement";
        private const string PageRegistrationSuffix = "PageElement";

        /// <summary>
        /// Finds if a referenceId is a favorite or not.
        /// </summary>
        /// <param name="typeOfFavorite">The <see cref="FavoriteReferenceType">FavoriteReferenceType</see></param>
        /// <param name="referenceId">The reference id</param>
        /// <param name="referenceIdType">The <see cref="ReferenceIdType">ReferenceIdType</see></param>
        /// <returns>Whether the reference is a favorite or not.</returns>
        public static bool IsFavorite(FavoriteReferenceType typeOfFavorite, string referenceId,
            string referenceIdType = null)
        {
            // try get from Cache as favorites
            var favs = EntityCache<Favorite>.GetCache().FindAll(ff =>
                ff.TypeOfFavorite == typeOfFavorite && ff.ReferenceId == referenceId &&
                (String.IsNullOrEmpty(referenceIdType) || ff.ReferenceIdType == referenceIdType));

            // A stored favorite counts only if it is global (empty UserId) or belongs to the
            // current root account. A match that is another user's personal favorite does not make
            // the reference a favorite.
            if (favs != null)
            {
                string currentAccountId = UserContextHolder.GetRootUserContext().GetAccount().AccountID;
                if (favs.Any(f => String.IsNullOrEmpty(f.UserId) || f.UserId == currentAccountId))
                {
                    return true;
                }
            }

            // search in session favorites
            if (!string.IsNullOrEmpty(UserContextHolder.GetRootUserContext().ClientEventSessionId))
            {
                // Session favorites are matched on reference id and the optional reference id type
                // only; typeOfFavorite is not compared here. A missing cache entry gives null,
                // which the check below handles.
                List<Favorite> favorites = sessionFavorites[UserContextHolder.GetRootUserContext().ClientEventSessionId];
                if (favorites != null && favorites.Any(f => f.ReferenceId == referenceId &&
                                                            (String.IsNullOrEmpty(referenceIdType) ||
                                                             f.ReferenceIdType == referenceIdType)))
                {
                    return true;
                }
            }

            // not found in session or storage favorites
            return false;
        }

        /// <summary>
        /// Save a session favorite.
        /// </summary>
        /// <param name="typeOfFavorite">The <see cref="FavoriteReferenceType">FavoriteReferenceType</see></param>
        /// <param name="referenceId">The reference id</param>
        /// <param name="newName">The name the reference will be as a favorite.</param>
        /// <param name="referenceIdType">The reference id type see <see cref="LegacyFormControlDatabaseReferenceId">LegacyFormControlDatabaseReferenceId</see></param>
        /// <param name="orderNum">favorite order</param>
        /// <param name="showOnMobile">show on mobile</param>
        public static void SaveToSessionFavorite(FavoriteReferenceType typeOfFavorite, string referenceId,
            string newName,
            string referenceIdType = null, int orderNum = 0, bool showOnMobile = false)
        {
            // Without a client event session id nothing is saved and no event is sent, so session
            // favorites need a live client session.
            if (!string.IsNullOrEmpty(UserContextHolder.GetRootUserContext().ClientEventSessionId))
            {
                List<Favorite> favorites = sessionFavorites[UserContextHolder.GetRootUserContext().ClientEventSessionId];
                // The first save in a session creates the list and puts it in the cache. Later
                // calls change this same list object in place.
                if (favorites == null)
                {
                    favorites = new List<Favorite>();
                    sessionFavorites[UserContextHolder.GetRootUserContext().ClientEventSessionId] = favorites;
                }

                // An existing entry is matched on reference id and type of favorite. A null or
                // empty referenceIdType acts as a wildcard, so it matches an entry whatever its
                // type.
                Favorite fav = favorites.FirstOrDefault(f => f.ReferenceId == referenceId
                                                             && f.TypeOfFavorite == typeOfFavorite
                                                             && (String.IsNullOrEmpty(referenceIdType) ||
                                                                 f.ReferenceIdType == referenceIdType));

                if (fav == null)
                {
                    // New session favorites still record the current account id, but their
                    // FavoriteType marks them as session-only, so they are never written through
                    // the ORM.
                    fav = new Favorite(
                        UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                        referenceId)
                    {
                        FavoriteType = FavoriteType.ForThisSessionOnly,
                        TypeOfFavorite = typeOfFavorite,
                        ReferenceIdType = referenceIdType,
                        OverrideName = newName,
                        OrderNum = orderNum,
                        ShowOnMobile = showOnMobile
                    };
                    favorites.Add(fav);
                }
                else
                {
                    // When the entry already exists, only the name and mobile flag change; its
                    // OrderNum and ReferenceIdType stay as they were.
                    fav.OverrideName = newName;
                    fav.ShowOnMobile = showOnMobile;
                }

                // The added event goes only to the current account and client session. Other
                // sessions of the same user do not see the session favorite.
                ClientEventsService.SendEvent(
                    UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                    UserContextHolder.GetRootUserContext().ClientEventSessionId,
                    FavoriteEntityMessage.EventId, new FavoriteEntityAdded() {Entity = new FavoriteReturn(fav)});
            }
        }

        /// <summary>
        /// Removes as a favorite by <see cref="FavoriteReferenceType">FavoriteReferenceType</see>, reference id, and reference id type.
        /// </summary>
        /// <param name="typeOfFavorite">The <see cref="FavoriteReferenceType">FavoriteReferenceType</see></param>
        /// <param name="referenceId">The reference id</param>
        /// <param name="referenceIdType">The reference id type see <see cref="LegacyFormControlDatabaseReferenceId">LegacyFormControlDatabaseReferenceId</see></param>
        public static void RemoveAsFavorite(FavoriteReferenceType typeOfFavorite, string referenceId,
            string referenceIdType = null, bool sendClientEvent = true)
        {
            // Stored favorites are compared on ReferenceIdType with plain equality, so a null type
            // matches only rows whose type is also null. IsFavorite treats null as a wildcard,
            // which is different. Only rows the current user may delete are removed (see the
            // predicate overload).
            RemoveAsFavorite(item =>
                item.TypeOfFavorite == typeOfFavorite &&
                item.ReferenceId == referenceId &&
                item.ReferenceIdType == referenceIdType);

            // remove from other sessions is not very important and will make unnecessary work. Therefore we have sent client event for that users
            if (!string.IsNullOrEmpty(UserContextHolder.GetRootUserContext().ClientEventSessionId))
            {
                // Only the current session's list is cleaned. Other sessions keep their entries
                // until their cache entries expire.
                List<Favorite> favorites = sessionFavorites[UserContextHolder.GetRootUserContext().ClientEventSessionId];
                if (favorites != null)
                {
                    // Session entries are removed by reference id alone, so every session favorite
                    // with this reference id goes, whatever its type of favorite or reference id
                    // type.
                    favorites.RemoveAll(f => f.ReferenceId == referenceId);
                }
            }

            // SetFavorite passes true only when the new type is None. In the other cases the save
            // method that follows sends a FavoriteEntityAdded event instead.
            if (sendClientEvent)
            {
                // This removal event is sent with no account id, unlike the session and personal
                // added events. The payload carries FavoriteType.None to show the reference is no
                // longer a favorite.
                ClientEventsService.SendEvent(FavoriteEntityMessage.EventId,
                    new FavoriteEntityRemoved() {Entity = new FavoriteReturn() { ReferenceId = referenceId, TypeOfFavorite = typeOfFavorite, FavoriteType = FavoriteType.None}});
    
            }
        }

        /// <summary>
        /// Removes the favorite given a filter.
        /// </summary>
        /// <param name="filter">The remove filter.</param>
        public static void RemoveAsFavorite(Predicate<Favorite> filter)
        {
            // The filter runs against the cached Favorite entities. The null check covers FindAll
            // returning no array.
            Favorite[] favsToDelete = EntityCache<Favorite>.GetCache().FindAll(filter);
            if (favsToDelete != null)
            {
                foreach (Favorite fav in favsToDelete)
                {
                    // A row is deleted only if it is the current user's own favorite, or a global
                    // one while the user is an administrator. Other matching rows are skipped
                    // without an error.
                    if (fav.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                    {
                        new DynamicORM().Delete(fav);
                    }
                    else if (String.IsNullOrEmpty(fav.UserId) && CanSetFavoriteForAllUsers())
                    {
                        new DynamicORM().Delete(fav);
                    }
                }
            }
        }


        /// <summary>
        /// Save a global favorite, that can ONLY be altered by admins.
        /// </summary>
        /// <param name="typeOfFavorite">The <see cref="FavoriteReferenceType">FavoriteReferenceType</see></param>
        /// <param name="referenceId">The reference id</param>
        /// <param name="newName">The name the reference will be as a favorite.</param>
        /// <param name="referenceIdType">The reference id type see <see cref="LegacyFormControlDatabaseReferenceId">LegacyFormControlDatabaseReferenceId</see></param>
        /// <param name="id">The id of the favorite to update (null to save as a new favorite)</param>
        /// <param name="orderNum">favorite order</param>
        /// <param name="showOnMobile">show on mobile</param>
        public static void SaveAsGlobalFavorite(FavoriteReferenceType typeOfFavorite, string referenceId,
            string newName,
            string referenceIdType = null, string id = null, int orderNum = 0, bool showOnMobile = false)
        {
            // When an id is given, the stored favorite is fetched directly. A row marked Deleted
            // stops the method, so nothing is stored and no event is sent.
            // RegisterDefaultFavorites relies on this so that a default that was deleted is not
            // recreated.
            Favorite fav = null;
            // see if there is a personal favorite to start from
            if (id != null)
            {
                fav = new ORM<Favorite>().Fetch(id, true, false);
                if (fav != null && fav.Deleted)
                {
                    return;
                }
            }

            if (fav == null)
            {
                // The fallback uses GetFavorite, which can return a session, personal or global
                // favorite. Only a global one is reused below.
                fav = GetFavorite(typeOfFavorite, referenceId, referenceIdType);
            }

            // if the personal favorite is not there or it isn't a global favorite, create a new one
            if (fav != null && fav.FavoriteType == FavoriteType.ForAllUsers && (id == null || id == fav.Id))
            {
                // An existing favorite is updated in place only if it is global and either no id
                // was given or the id matches. Example: GetFavorite returns a personal favorite,
                // so FavoriteType is ForMe, and a new global row is created beside it.
                fav.OverrideName = newName;
                fav.OrderNum = orderNum;
                fav.ShowOnMobile = showOnMobile;
                fav.ReferenceIdType = referenceIdType;
            }
            else
            {
                // The new global favorite has a null user id and takes the given id. With id null,
                // the Id is left null when Store is called.
                fav = new Favorite(null, referenceId)
                {
                    Id = id,
                    FavoriteType = FavoriteType.ForAllUsers,
                    TypeOfFavorite = typeOfFavorite,
                    ReferenceIdType = referenceIdType,
                    OverrideName = newName,
                    OrderNum = orderNum,
                    ShowOnMobile = showOnMobile
                };
            }

            // store the new favorite.
            DynamicORM favMan = new DynamicORM();
            // Store writes either the updated row or the new one. The same call covers both cases.
            favMan.Store(fav);

            // The added event has no account id, so it goes out through the same send overload
            // used for global removals.
            ClientEventsService.SendEvent(FavoriteEntityMessage.EventId,
                new FavoriteEntityAdded() {Entity = new FavoriteReturn(fav)});
        }

        /// <summary>
        /// Save a personal favorite. This should only be done if IsFavorite returns false.
        /// </summary>
        /// <param name="typeOfFavorite">The <see cref="FavoriteReferenceType">FavoriteReferenceType</see></param>
        /// <param name="referenceId">The reference id</param>
        /// <param name="newName">The name the reference will be as a favorite.</param>
        /// <param name="referenceIdType">The reference id type see <see cref="LegacyFormControlDatabaseReferenceId">LegacyFormControlDatabaseReferenceId</see></param>
        /// <param name="orderNum">favorite order</param>
        /// <param name="showOnMobile">show on mobile</param>
        public static void SaveAsPersonalFavorite(FavoriteReferenceType typeOfFavorite, string referenceId,
            string newName,
            string referenceIdType = null, int orderNum = 0, bool showOnMobile = false)
        {
            // The account id is read once and used both to check ownership and to create a new
            // personal favorite.
            string curAccountId = UserContextHolder.GetRootUserContext().GetAccount().AccountID;
            // GetFavorite checks the session list first. If a session favorite exists for this
            // reference id, it comes back as ForThisSessionOnly, the check below fails, and a new
            // stored personal row is created.
            Favorite fav = GetFavorite(typeOfFavorite, referenceId, referenceIdType);

            // check if favorite already exists
            if (fav != null && fav.FavoriteType == FavoriteType.ForMe && fav.UserId == curAccountId)
            {
                // The user's existing personal favorite keeps its OrderNum; only the name and
                // mobile flag are replaced.
                fav.OverrideName = newName;
                fav.ShowOnMobile = showOnMobile;
            }
            else
            {
                // create a new one
                fav = new Favorite(
                    curAccountId,
                    referenceId)
                {
                    FavoriteType = FavoriteType.ForMe,
                    TypeOfFavorite = typeOfFavorite,
                    ReferenceIdType = referenceIdType,
                    OverrideName = newName,
                    OrderNum = orderNum,
                    ShowOnMobile = showOnMobile
                };
            }

            // store the new favorite.
            DynamicORM favMan = new DynamicORM();
            favMan.Store(fav);

            // The event goes to the user's account without a session id, so every session of that
            // account can receive it.
            ClientEventsService.SendEvent(UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                FavoriteEntityMessage.EventId, new FavoriteEntityAdded() {Entity = new FavoriteReturn(fav)});
        }

        /// <summary>
        /// get FavoriteType
        /// </summary>
        /// <returns>FavoriteType or FavoriteType.None</returns>
        internal static FavoriteType GetFavoriteType(FavoriteReferenceType referenceType, string referenceId,
            string referenceIdType = null)
        {
            var fav = GetFavorite(referenceType, referenceId, referenceIdType);
            // Follows the same priority as GetFavorite (session, then personal, then global) and
            // gives None when nothing matches.
            return fav?.FavoriteType ?? FavoriteType.None; 
        }

        /// <summary>
        /// Uses the security context to find the favorites for the current user.
        /// </summary>
        /// <param name="typeOfFavorite">The <see cref="FavoriteReferenceType">FavoriteReferenceType</see></param>
        /// <param name="referenceIdType">The reference id type see <see cref="LegacyFormControlDatabaseReferenceId">LegacyFormControlDatabaseReferenceId</see></param>
        /// <param name="ignoreExtensionType">True if the type should start with.</param>
        /// <returns>List of <see cref="FavoriteReturn">FavoriteReturn</see> objects. There could be session or storage favorites. If there is session favorite and storage favorite in the same time there would be just one favorite, always with priority the session favorite</returns>
        public static FavoriteReturn[] GetFavoritesForCurrentUser(FavoriteReferenceType typeOfFavorite,
            string referenceIdType = null, bool ignoreExtensionType = false)
        {
            // Entries are added in priority order: session first, then personal, then global.
            // Later entries are dropped if their reference id is already present.
            List<Favorite> result = new List<Favorite>();

            // fill the sessions favorites first. If the are session preferred
            if (!string.IsNullOrEmpty(UserContextHolder.GetRootUserContext().ClientEventSessionId))
            {
                // Session favorites are read only when there is a client event session id.
                List<Favorite> favorites = sessionFavorites[UserContextHolder.GetRootUserContext().ClientEventSessionId];
                if (favorites != null && favorites.Count > 0)
                {
                    // The filters build new lists, so the cached session list itself is not
                    // changed.
                    favorites = favorites.Where(ff => ff.TypeOfFavorite == typeOfFavorite).ToList();
                    if (!string.IsNullOrEmpty(referenceIdType))
                    {
                        // With ignoreExtensionType the type is a prefix match. Example:
                        // referenceIdType "A" matches stored types "A" and "A|B", but not "B|A". A
                        // null ReferenceIdType never matches.
                        favorites = ignoreExtensionType
                            ? favorites.Where(ff => ff.ReferenceIdType?.StartsWith(referenceIdType) == true).ToList()
                            : favorites.Where(ff => ff.ReferenceIdType == referenceIdType).ToList();
                    }
                }

                // A cached list that is empty skips the filters above and adds nothing. A missing
                // entry (null) is skipped.
                if (favorites != null)
                {
                    result.AddRange(favorites);
                }
            }


            // Fill with permanent favs.
            string currentAccountId = UserContextHolder.GetRootUserContext().GetAccount().AccountID;
            // Personal favorites are the stored rows whose UserId equals the current account.
            // Other users' rows are never included.
            Favorite[] currentUserFavs = EntityCache<Favorite>.GetCache().FindAll(ff =>
                ff.TypeOfFavorite == typeOfFavorite && ff.UserId == currentAccountId);

            // The same exact or prefix filter is applied to stored personal favorites as to
            // session ones.
            if (!string.IsNullOrEmpty(referenceIdType))
            {
                currentUserFavs = ignoreExtensionType
                    ? currentUserFavs.Where(ff => ff.ReferenceIdType?.StartsWith(referenceIdType) == true).ToArray()
                    : currentUserFavs.Where(ff => ff.ReferenceIdType == referenceIdType).ToArray();
            }

            foreach (Favorite currentUserFav in currentUserFavs)
            {
                // Duplicates are removed by ReferenceId only. Example: a session favorite and a
                // personal favorite both for reference "R1" give one result, the session one, even
                // if their reference id types differ.
                if (
                    !result.Any(af =>
                        af.ReferenceId == currentUserFav
                            .ReferenceId)) // filter only this references id that are not found to the sessions
                {
                    result.Add(currentUserFav);
                }
            }

            // Global favorites are the stored rows with an empty or null UserId.
            Favorite[] allUsersFavs = EntityCache<Favorite>.GetCache().FindAll(ff =>
                ff.TypeOfFavorite == typeOfFavorite && String.IsNullOrEmpty(ff.UserId));

            if (!string.IsNullOrEmpty(referenceIdType))
            {
                allUsersFavs = ignoreExtensionType
                    ? allUsersFavs.Where(ff => ff.ReferenceIdType?.StartsWith(referenceIdType) == true).ToArray()
                    : allUsersFavs.Where(ff => ff.ReferenceIdType == referenceIdType).ToArray();
            }

            // A global favorite is added only if neither a session nor a personal favorite already
            // has its reference id, so a user's own entry overrides the global one.
            foreach (Favorite allUsersFav in allUsersFavs)
            {
                if (
                    !result.Any(af =>
                        af.ReferenceId == allUsersFav.ReferenceId)) // filter only this references id that are not found to the sessions
                {
                    result.Add(allUsersFav);
                }
            }

            // Each Favorite is wrapped in a FavoriteReturn, keeping the priority order built
            // above.
            List<FavoriteReturn> returnResult = new List<FavoriteReturn>();
            foreach (Favorite favorite in result)
            {
                returnResult.Add(new FavoriteReturn(favorite));
            }

            return returnResult.ToArray();
        }

        /// <summary>
        /// Gets a favorite return.
        /// </summary>
        /// <param name="typeOfFavorite">The <see cref="FavoriteReferenceType">FavoriteReferenceType</see></param>
        /// <param name="referenceId">The reference id</param>
        /// <returns>a single <see cref="Favorite">Favorite</see> or null</returns>
        public static FavoriteReturn GetFavoriteReturn(FavoriteReferenceType typeOfFavorite, string referenceId)
        {
            // No reference id type is passed, so the lookup matches any type for the reference id.
            // The result is null when nothing matches.
            FavoriteReturn result = null;
            Favorite fav = GetFavorite(typeOfFavorite, referenceId);
            if (fav != null)
            {
                result = new FavoriteReturn(fav);
            }

            return result;
        }

        /// <summary>
        /// Gets the favorite.
        /// </summary>
        /// <param name="typeOfFavorite">The <see cref="FavoriteReferenceType">FavoriteReferenceType</see></param>
        /// <param name="referenceId">The reference id</param>
        /// <param name="referenceIdType">The reference id type see <see cref="LegacyFormControlDatabaseReferenceId">LegacyFormControlDatabaseReferenceId</see></param>
        /// <returns>a single <see cref="Favorite">Favorite</see> or null</returns>
        public static Favorite GetFavorite(FavoriteReferenceType typeOfFavorite, string referenceId,
            string referenceIdType = null)
        {
            // search in session favorites
            if (!string.IsNullOrEmpty(UserContextHolder.GetRootUserContext().ClientEventSessionId))
            {
                // The session lookup matches on reference id alone. typeOfFavorite and
                // referenceIdType are not checked for session entries.
                List<Favorite> favorites = sessionFavorites[UserContextHolder.GetRootUserContext().ClientEventSessionId];
                if (favorites != null && favorites.Count > 0)
                {
                    Favorite theOne = favorites.FirstOrDefault(ff => referenceId == ff.ReferenceId);

                    if (theOne != null)
                    {
                        // FavoriteType is set on the cached object each time it is returned.
                        // Callers compare this value to decide whether to update an entry or
                        // create a new one.
                        theOne.FavoriteType = FavoriteType.ForThisSessionOnly;
                        return theOne;
                    }
                }
            }

            // if session favorite does not fit or is not there try storage favorites

            IEnumerable<Favorite> filteringResult = EntityCache<Favorite>.GetCache().FindAll(ff =>
                ff.TypeOfFavorite == typeOfFavorite && String.Equals(referenceId, ff.ReferenceId));

            // The stored candidates are narrowed to an exact reference id type only when one is
            // given. A null or empty type leaves every type in.
            if (!string.IsNullOrEmpty(referenceIdType))
            {
                filteringResult = filteringResult.Where(f => String.Equals(referenceIdType, f.ReferenceIdType));
            }

            // Count() runs the deferred Where filter, and FirstOrDefault below runs it again on
            // the same cached array.
            if (filteringResult != null && filteringResult.Count() > 0)
            {
                // If there is personal favorite select the first
                var currentAccountId = UserContextHolder.GetRootUserContext().GetAccount().AccountID;
                // The user's own favorite comes before a global one. Rows belonging to other users
                // are never returned.
                var personalFavorite = filteringResult.FirstOrDefault(fav => fav.UserId == currentAccountId);
                if (personalFavorite != null)
                {
                    // The cached entity's FavoriteType is overwritten to show which tier matched.
                    // SaveAsPersonalFavorite and SaveAsGlobalFavorite test this value.
                    personalFavorite.FavoriteType = FavoriteType.ForMe;
                    return personalFavorite;
                }

                // If there isn't personal select first global
                var globalFavorite = filteringResult.FirstOrDefault(fav => String.IsNullOrEmpty(fav.UserId));
                if (globalFavorite != null)
                {
                    // Global favorites are marked ForAllUsers the same way, on the shared cached
                    // instance.
                    globalFavorite.FavoriteType = FavoriteType.ForAllUsers;
                    return globalFavorite;
                }
            }

            // Null means there is no session favorite and no stored personal or global favorite
            // visible to the current user.
            return null;
        }

        /// <summary>
        /// Processes the action that might be a favorite.
        /// </summary>
        /// <param name="pe">The <see cref="IPlatformEntity">IPlatformEntity</see> of the action</param>
        /// <param name="baseActionType">The <see cref="BaseActionType">BaseActionType</see></param>
        public static void ProcessActionForFavorite(IPlatformEntity pe, BaseActionType baseActionType)
        {
            // The action's reference id is built from the entity's runtime type name, so the same
            // action on different entity types gives separate favorites.
            string referenceId = baseActionType.BuildActionReferenceId(pe.GetType().Name);
            if (IsFavorite(FavoriteReferenceType.Action, referenceId))
            {
                // IsFavorite and GetFavorite match a reference id with no type on the same terms
                // (session by reference id; stored as own or global), so fav is found here. The
                // display name falls back to the action's Name when OverrideName is null.
                Favorite fav = GetFavorite(FavoriteReferenceType.Action, referenceId);
                baseActionType.FavoriteName = fav.OverrideName ?? baseActionType.Name;
            }
        }

        /// <summary>
        /// Determining if we can give a new favorite for all users.
        /// <returns>
        /// True if the favorite can be created/updated to be for all users
        /// </returns>
        /// </summary>
        public static bool CanSetFavoriteForAllUsers()
        {
            // This reads the current user context, while most other methods here read the root
            // user context. It is used both to allow global favorites and to delete them.
            return UserContextHolder.GetCurrent().GetAccount().IsAdministrator();
        }

        internal static void SetFavorite(FavoriteReturn info)
        {
            // Only a request for a global favorite is checked here. Session and personal favorites
            // need no admin rights.
            if (!CanSetFavoriteForAllUsers() && info.FavoriteType == FavoriteType.ForAllUsers)
            {
                throw new Exception("User with no administrator rights cannot set favorite for All users");
            }

            // Fills in the default type for form and page controls. Other reference types get
            // null, so the value stays empty.
            if (string.IsNullOrEmpty(info.ReferenceIdType))
            {
                info.ReferenceIdType = GetReferenceIdType(info.TypeOfFavorite);
            }

            // Existing matches are deleted first. The removal event is sent only when the new type
            // is None, because otherwise the save method sends an added event.
            RemoveAsFavorite(info.TypeOfFavorite, info.ReferenceId, info.ReferenceIdType, info.FavoriteType == FavoriteType.None);

            // FavoriteType.None has no case, so a None request only removes the favorite.
            switch (info.FavoriteType)
            {
                case FavoriteType.ForThisSessionOnly:
                    SaveToSessionFavorite(info.TypeOfFavorite, info.ReferenceId, info.Name, info.ReferenceIdType,
                        info.OrderNum, info.ShowOnMobile);
                    break;
                case FavoriteType.ForMe:
                    SaveAsPersonalFavorite(info.TypeOfFavorite, info.ReferenceId, info.Name, info.ReferenceIdType,
                        info.OrderNum, info.ShowOnMobile);
                    break;
                case FavoriteType.ForAllUsers:
                    // A null id makes SaveAsGlobalFavorite look up an existing global favorite
                    // rather than fetch one by id.
                    SaveAsGlobalFavorite(info.TypeOfFavorite, info.ReferenceId, info.Name, info.ReferenceIdType, null,
                        info.OrderNum, info.ShowOnMobile);
                    break;
            }
        }

        /// <summary>
        /// Generate reference id type for predefined favorite types
        /// </summary>
        /// <param name="referenceType"></param>
        /// <returns></returns>
        internal static string GetReferenceIdType(FavoriteReferenceType referenceType)
        {
            // Example: FormControl gives "<full name of ElementRegistration>|FormElement", and
            // PageControl gives the same name with "|PageElement".
            if (referenceType == FavoriteReferenceType.FormControl)
            {
                return typeof(ElementRegistration).FullName + "|" + FormRegistrationSuffix;
            }
            else if (referenceType == FavoriteReferenceType.PageControl)
            {
                return typeof(ElementRegistration).FullName + "|" + PageRegistrationSuffix;
            }
            else if (referenceType == FavoriteReferenceType.Step)
            {
                // A step's type also depends on its hosting flow, so the
                // GetReferenceIdTypeForFlowStep overloads must be used for steps.
                throw new Exception("Not enough information to build reference type Id for flow step. Please, consider using GetReferenceIdTypeForFlowStep");
            }
            else
                return null;
        }

        internal static string GetReferenceIdTypeForEntity(EntityHeaderData entityHeader)
        {
            // Gives TypeName alone, or "TypeName|ExtensionTypeName" when an extension type name is
            // set.
            var result = entityHeader.TypeName;
            if (!string.IsNullOrEmpty(entityHeader.ExtensionTypeName))
            {
                result = $"{result}|{entityHeader.ExtensionTypeName}";
            }

            return result;
        }

        internal static string GetReferenceIdTypeForFlowStep(string referencedRegistrationId, string hostingFlowId)
        {
            // The hosting flow's behavior gives the key. If the behavior is not an IFlowBehavior,
            // the key is null and no key part is added.
            var hostingFlow = ElementRegistrationUtils.Fetch(hostingFlowId, false, false);
            var hostingFlowFavoritesAndRecentKey = (hostingFlow.GetBehaviorType() as IFlowBehavior)?.FavoritesAndRecentKey;

            // The referenced registration is fetched by id and passed to the private builder
            // together with the hosting flow's key.
            return GetReferenceIdTypeForFlowStep(ElementRegistrationUtils.Fetch(referencedRegistrationId, false, false), hostingFlowFavoritesAndRecentKey);
        }

        internal static string GetReferenceIdTypeForFlowStep(ElementRegistration referenceRegistration, Flow hostFlow)
        {
            // The overload that takes a Flow gets the key straight from the flow's behavior. A
            // missing behavior gives a null key.
            return GetReferenceIdTypeForFlowStep(referenceRegistration, hostFlow.GetFlowBehavior()?.FavoritesAndRecentKey);
        }
        private static string GetReferenceIdTypeForFlowStep(ElementRegistration referenceRegistration, string favoriteAndRecentKey)
        {
            var favIdType = typeof(ElementRegistration).FullName;

            // A null ElementAttribute is treated as an empty array, so such a registration gets no
            // "|FlowElement" part.
            var types = referenceRegistration.ElementAttribute ?? new ElementType[0];

            if (types.Contains(ElementType.AgentFlowElement) || types.Contains(ElementType.FlowElement))
            {
                // Example: a flow element registration with key "K" gives "<full name of
                // ElementRegistration>|FlowElement|K". A registration that is not a flow element,
                // with no key, gives just the full name.
                favIdType += "|" + "FlowElement";
            }

            if (!string.IsNullOrEmpty(favoriteAndRecentKey))
            {
                favIdType += "|" + favoriteAndRecentKey;
            }

            return favIdType;
        }

        internal static void RegisterDefaultFavorites()
        {
            // aa seeds a global favorite for a step class that carries an auto-register attribute.
            // Arguments: step type, display name (blank uses the entity name), fixed favorite id,
            // and the reference id type suffix.
            Action<Type, string, string, string> aa = (t, n, id, refType) =>
            {
                var attr = t.GetCustomAttributes(true).OfType<BaseAutoRegisterElementStepAttribute>().FirstOrDefault();

                if (attr == null)
                {
                    return;
                }

                var context = UserContextHolder.GetCurrent();
                var name = attr.Name;
                // The attribute's categories, joined with "/", form the subfolder path under the
                // components folder. The system context creates that path if it is missing.
                var parentPath = String.Join("/", attr.Category);

                var folderId = FolderService.CreateSubPath(new SystemUserContext(), "COMPONENTS FOLDER", parentPath, "TorveNor.ServiceLayer.Utilities.ComponentsFolder");
                if (String.IsNullOrWhiteSpace(folderId))
                {
                    return;
                }

                // The step configuration is found by name and class name in that folder. If the
                // folder or the step is missing, the type is skipped.
                var step = ConfigurationStorageService.Instance.FindConfigurationInFolderByNameAndClassName(context, folderId, name, t.FullName, ElementType.FlowElement);
                if (step == null)
                {
                    return;
                }

                // The suffix already starts with "|", so the result has the same form as
                // GetReferenceIdTypeForFlowStep builds for flow steps.
                var favrefType = typeof(ElementRegistration).FullName + refType;
                // An existing favorite for this step and type stops the seeding, so running this
                // again does not rewrite names or order.
                if (FavoritesManager.IsFavorite(FavoriteReferenceType.Step, step.ComponentRegistrationId, favrefType))
                {
                    return;
                }

                var favoriteName = String.IsNullOrWhiteSpace(n) ? step.EntityName : n;

                // A fixed id is passed, so a global favorite that was deleted is not created again
                // (SaveAsGlobalFavorite returns early on a Deleted row).
                FavoritesManager.SaveAsGlobalFavorite(FavoriteReferenceType.Step, step.ComponentRegistrationId, favoriteName, favrefType, id, 0, false);
            };

            // aa2 covers steps registered from methods. It finds the ElementRegistration by class
            // name and method name, then applies the same skip and seed rules as aa.
            Action<Type, string, string, string, string> aa2 = (t, methodName, n, id, refType) =>
            {
                var step = new ORM<ElementRegistration>().Fetch(new WhereCondition[]
                        {
                            new FieldWhereCondition("class_name", QueryMatchType.Equals, t.FullName),
                            new FieldWhereCondition("method_name", QueryMatchType.Equals, methodName)
                        },
                    false, false)?.FirstOrDefault();

                if (step == null)
                {
                    return;
                }

                var favrefType = typeof(ElementRegistration).FullName + refType;
                if (FavoritesManager.IsFavorite(FavoriteReferenceType.Step, step.ComponentRegistrationId, favrefType))
                {
                    return;
                }

                var favoriteName = String.IsNullOrWhiteSpace(n) ? step.EntityName : n;

                FavoritesManager.SaveAsGlobalFavorite(FavoriteReferenceType.Step, step.ComponentRegistrationId, favoriteName, favrefType, id, 0, false);
            };

            // Each suffix is "|FlowElement|" plus the behavior's favorites key, so seeded
            // favorites match the types built for steps in each kind of flow.
            var syncFlowRefType = $"|{ElementType.FlowElement}|{new SycnFlowBehavior().FavoritesAndRecentKey}";
            var agentFlowRefType = $"|{ElementType.FlowElement}|{new AgentFlowBehavior().FavoritesAndRecentKey}";
            var actionFlowRefType = $"|{ElementType.FlowElement}|{new BaseEntityActionFlowBehavior().FavoritesAndRecentKey}";
            var logicFlowRefType = $"|{ElementType.FlowElement}|{new DefaultFlowBehavior().FavoritesAndRecentKey}";

            // Defaults for sync flows. Each call has its own id suffix, so the same step class can
            // be seeded once for each flow kind.
            aa(typeof(CreateDataStep), "Create Data", "CreateDataStep.id-sync", syncFlowRefType);
            aa(typeof(LogStep), "Log Step", "LogStep.id-sync", syncFlowRefType);
            aa(typeof(SendEmailStep), String.Empty, "SendEmailStep.id-sync", syncFlowRefType);
            aa(typeof(ForEachStep), "For Each Element", "ForEachStep.id-sync", syncFlowRefType);
            aa(typeof(DoPopupStep), String.Empty, "DoPopup.id-sync", syncFlowRefType);

            // Agent flows get only the for-each step by default.
            aa(typeof(ForEachStep), "For Each Element", "ForEachStep.id-agent", agentFlowRefType);

            // Defaults for entity action flows, including the method-based infrastructure steps
            // seeded through aa2 below.
            aa(typeof(CreateDataStep), "Create Data", "CreateDataStep.id-action", actionFlowRefType);
            aa(typeof(LogStep), "Log Step", "LogStep.id-action", actionFlowRefType);
            aa(typeof(SendEmailStep), String.Empty, "SendEmailStep.id-action", actionFlowRefType);
            aa(typeof(DoPopupStep), String.Empty, "DoPopup.id-action", actionFlowRefType);
            aa(typeof(AssignFormStep), String.Empty, "AssignFormStep.id-action", actionFlowRefType);
            aa(typeof(ShowFormStep), String.Empty, "ShowFormStep.id-action", actionFlowRefType);
            // These steps are methods on one class, so the method name is what tells them apart
            // when the registration is looked up.
            aa2(typeof(InfrastructureStepMethods), "SetPercentComplete", "Set Percentage Complete", "PercentageComplete.id-action", actionFlowRefType);
            aa2(typeof(InfrastructureStepMethods), "SetState", "Set State", "SetState.id-action", actionFlowRefType);
            aa2(typeof(InfrastructureStepMethods), "SetStateAndPercentComplete", "Set State And Percent Complete", "SetStateAndPercentComplete.id-action", actionFlowRefType);
            aa2(typeof(InfrastructureStepMethods), "AddComment", "Add Comment", "AddComment.id-action", actionFlowRefType);

            // Defaults for logic flows, the largest set, all using the default flow behavior key.
            aa(typeof(CreateDataStep), "Create Data", "CreateDataStep.id-1", logicFlowRefType);
            aa(typeof(SendEmailStep), String.Empty, "SendEmailStep.id-1", logicFlowRefType);
            aa(typeof(ForEachStep), "For Each Element", "ForEachStep.id-1", logicFlowRefType);
            aa(typeof(LogStep), "Log Step", "LogStep.id-1", logicFlowRefType);
            aa(typeof(DefaultAssignedCustomForm), String.Empty, "DefaultUnassignedForm.id-1", logicFlowRefType);
            aa(typeof(DefaultShownCustomForm), String.Empty, "DefaultShownCustomForm.id-1", logicFlowRefType);
            aa(typeof(AssignFormStep), String.Empty, "AssignFormStep.id-1", logicFlowRefType);
            aa(typeof(ShowFormStep), String.Empty, "ShowFormStep.id-1", logicFlowRefType);
            aa(typeof(RunReportStep), "Run Report", "RunReport.id-1", logicFlowRefType);
            aa(typeof(DoPopupStep), String.Empty, "DoPopup.id-1", logicFlowRefType);
            aa(typeof(LinkedFlowStep), "Run Sub Flow", "RunFlowStep.id-1", logicFlowRefType);
            aa(typeof(RunRuleFlowStep), "Run Rule", "RunRule.id-1", logicFlowRefType);
            aa(typeof(RunTruthTableFlowStep), "Run Truth Table", "RunTruthTable.id-1", logicFlowRefType);
            aa(typeof(RunMatrixRuleStepForRuleCategory), String.Empty, "RunMatrixRuleStep.id-1", logicFlowRefType);
            aa(typeof(FetchEntitiesStep), String.Empty, "FetchEntities.id-1", logicFlowRefType);
        }
    }
}
