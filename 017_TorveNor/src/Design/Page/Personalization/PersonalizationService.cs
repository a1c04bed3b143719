using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Page.Filters;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Controls;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.Data;
using Welnotec.Components.Page.Charts;


namespace TorveNor.Design.Page.Personalization 
{
    /// <summary>
    /// Service that stores per-page and per-part settings rows, where each row's Data holds named
    /// pairs. A row is keyed by page, scope (Page or Part), user scope (User or AllUsers) and, for
    /// User rows, the account. Session scope is never written to the database.
    /// </summary>
    [LogMethodException]
    [AutoRegisterService(nameof(PersonalizationService), typeof(IPersonalizationService))]
    [RegisterUser]
    public class PersonalizationService : IPersonalizationService
    {
        private readonly IORMDatabaseInterface dbDriver;
        private readonly ORM<Personalization> orm = new ORM<Personalization>();

        public PersonalizationService()
        {
            DataBaseTypeEnum driverType = Settings.GetSettings().DataBaseType;
            string connectionString = Settings.GetSettings().DatabaseConnectString;
            dbDriver = DatabaseDriversHelper.GetDriver(driverType, connectionString, null);
        }

        public static IPersonalizationService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IPersonalizationService)))
                {
                    ServicesHolder.RegisterService(typeof(IPersonalizationService), (IPersonalizationService)new PersonalizationService());
                }
                return ServicesHolder.GetService<IPersonalizationService>();
            }
        }

        /// <summary>
        /// This is a shortcut method to call to easily save a single filter for a part scoped by page.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="value">DataPair value</param>
        /// <param name="folderId"></param>
        /// <param name="pageId"></param>
        /// <param name="scope"></param>
        /// <param name="userScope"></param>
        /// <param name="partId">Id of the part we are personalizing for</param>
        public Personalization SavePersonalization(AbstractUserContext userContext, DataPair value, string folderId, string pageId,
                                                          PersonalizationScope scope, PersonalizationUserScope userScope, string partId = null)
        {
            String accountId = userContext.GetAccount().GetEntityId();

            Personalization newP13n = null;
            IEnumerable<Personalization> existingPersonalizations = null;
            List<Personalization> P13nsToSave = new List<Personalization>();

            // Session saves skip the lookup entirely. The row built below then starts with no data
            // and is never added to the store list, so it exists only in the returned object.
            if (userScope != PersonalizationUserScope.Session)
            {
                existingPersonalizations = LoadAllForPage(userContext, folderId, pageId);

                // A row is reused only if its scope and user scope both match. Part rows must also
                // have the same part id, and User rows the same account. Otherwise a new row is
                // created below, so each key has at most one row that this method updates.
                newP13n = existingPersonalizations?.FirstOrDefault(t => t.Scope == scope && t.UserScope == userScope && (scope == PersonalizationScope.Page || t.PartId == partId) && (userScope == PersonalizationUserScope.AllUsers || t.AccountId == accountId));

            }

            if (newP13n == null)
            {
                newP13n = new Personalization()
                {
                    CreatedOn = DateUtilities.FastNow()
                };
            }

            if (newP13n != null)
            {
                // make sure we are setting all the properties here
                newP13n.FolderId = folderId;
                newP13n.PageId = pageId;
                newP13n.SavedByAccountId = accountId;
                newP13n.LastAccess = DateUtilities.FastNow();
                newP13n.Scope = scope;
                newP13n.UserScope = userScope;

                // if user scope
                if (userScope == PersonalizationUserScope.User)
                {
                    newP13n.AccountId = accountId;
                }

                // Page-scoped rows always get an empty part id, whatever partId was passed. The
                // match on line 82 relies on this by ignoring part id for Page scope.
                newP13n.PartId = scope == PersonalizationScope.Part ? partId : string.Empty;

                // The new pair is merged into the row's existing pairs, so other named values
                // already in the row are kept.
                newP13n.Data = ReplaceOrAddValue(newP13n.Data, value);

                // mark all personalization values as stored
                foreach (IPersonalizationValue personalizationValue in newP13n.Data.Select(t => t.OutputValue).OfType<IPersonalizationValue>())
                {
                    personalizationValue.Stored = true;
                }

                if (userScope != PersonalizationUserScope.Session)
                {
                    P13nsToSave.Add(newP13n);
                }
            }

            // Saving at a wider level removes the same-named value from narrower rows, so the
            // narrower value cannot keep overriding it. These rows are stored if they still hold
            // data and deleted if they are now empty.
            if (existingPersonalizations?.Any() == true)
            {
                // When saving at page scope, the value is removed from this account's Part rows
                // that have the same partId.
                if (scope == PersonalizationScope.Page)
                {
                    var pagePersonalizations = existingPersonalizations.Where(t=>t.Scope == PersonalizationScope.Part && t.PartId == partId && t.AccountId == accountId);
                    P13nsToSave.AddRange(DeterminePersonalizatonToStoreOrRemove(pagePersonalizations, value));
                }
                // When saving for all users, the value is removed from this account's User rows
                // that have the same partId.
                if (userScope == PersonalizationUserScope.AllUsers)
                {
                    var allUserPersonalizations = existingPersonalizations.Where(t => t.UserScope == PersonalizationUserScope.User && t.PartId == partId && t.AccountId == accountId);
                    P13nsToSave.AddRange(DeterminePersonalizatonToStoreOrRemove(allUserPersonalizations, value));
                }
            }

            // Every change is written in a single store call. For session saves nothing is loaded,
            // so the array is empty.
            orm.Store(P13nsToSave.ToArray());
            return newP13n;
        }

        /// <summary>
        /// Load Personalization by folderId, pageId, scope, and user scope. 
        /// </summary>
        /// <param name="userContext">Used to get the current account</param>
        /// <param name="folderId"> Folder for the page we are personalizing</param>
        /// <param name="pageId"> Page we are personalizing</param>
        /// <param name="userScope">Or conditions of user and all users query pieces</param>
        public Personalization[] LoadPersonalizationForScope(AbstractUserContext userContext, string folderId, string pageId, PersonalizationScope scope, PersonalizationUserScope userScope, string partId = null)
        {
            String accountId = userContext.GetAccount().GetEntityId();

            // The result always includes every Page-scoped row for the page, plus Part rows whose
            // part id equals partId. If partId is null, only rows whose part_id compares equal to
            // null can match as Part rows.
            WhereCondition[] conditions = new WhereCondition[]{
                new FieldWhereCondition(dbDriver.GetSafeFieldName("page_id", false), QueryMatchType.Equals, pageId),
            };

            OrWhereSet pageScopeOrPartScopeCond = new OrWhereSet(
                new AndWhereSet(
                    new FieldWhereCondition(dbDriver.GetSafeFieldName("scope", false), QueryMatchType.Equals, PersonalizationScope.Part),
                    new FieldWhereCondition(dbDriver.GetSafeFieldName("part_id", false), QueryMatchType.Equals, partId)
                    ),
                new FieldWhereCondition(dbDriver.GetSafeFieldName("scope", false), QueryMatchType.Equals, PersonalizationScope.Page)
            );
            conditions = conditions.Add(pageScopeOrPartScopeCond);

            // With User or AllUsers scope, results are limited to this account's User rows plus
            // all AllUsers rows. Any other user scope adds no user filter.
            if (userScope == PersonalizationUserScope.User || userScope == PersonalizationUserScope.AllUsers)
            {
                OrWhereSet secondaryQueryForPagesAndParts = new OrWhereSet(
                    new AndWhereSet(
                        new FieldWhereCondition(dbDriver.GetSafeFieldName("user_scope", false), QueryMatchType.Equals, PersonalizationUserScope.User),
                        new FieldWhereCondition(dbDriver.GetSafeFieldName("account_id", false), QueryMatchType.Equals, accountId)
                    ),
                    new FieldWhereCondition(dbDriver.GetSafeFieldName("user_scope", false), QueryMatchType.Equals, PersonalizationUserScope.AllUsers)
                );

                conditions = conditions.Add(secondaryQueryForPagesAndParts);
            }

            Personalization[] results;
            try
            {
                results = orm.Fetch(conditions).ToArray();
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex, "Problem loading personalization");
                throw;
            }
            return results;
        }

        /// <summary>
        /// Returns all personalizations for the user & the page, including all user scope personalizations ignoring scope, folderId, and part id.  
        /// No dedupe is performed.
        /// </summary>
        public Personalization[] LoadAllForPage(AbstractUserContext userContext, string folderId, string pageId)
        {
            WhereCondition[] conditions = new WhereCondition[]{
                new FieldWhereCondition(dbDriver.GetSafeFieldName("page_id", false), QueryMatchType.Equals, pageId),
            };

            // If folderId is empty, rows are matched on page id only, across all folders.
            if (!string.IsNullOrEmpty(folderId))
            {
                conditions = conditions.Add(new FieldWhereCondition(dbDriver.GetSafeFieldName("folder_id", false), QueryMatchType.Equals, folderId));
            }
            
            Personalization[] results;
            try
            {
                results = orm.Fetch(conditions).ToArray();
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex, "Problem loading personalization");
                throw;
            }
            return results;
        }

        /// <summary>
        /// Shortcut method to easily get the filter elements for a given part. Includes all users and scoped by part
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        /// <param name="pageId"></param>
        public AbstractDataFilter[] GetFilterElements(AbstractUserContext userContext, string folderId, string pageId, string partId, PersonalizationUserScope userScope)
        {
            Personalization[] personalizations = LoadPersonalizationForScope(userContext, folderId, pageId, PersonalizationScope.Part, userScope, partId);

            return GetDataFilters(personalizations);
        }

        /// <summary>
        /// Shortcut method to easily get the filter elements for the given page. Includes all users and scoped by page. Includes any filters from datasources.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        /// <param name="pageId"></param>
        /// <param name="userScope"></param>
        public AbstractDataFilter[] GetFilterElementsForPage(AbstractUserContext userContext, string folderId, string pageId, PersonalizationUserScope userScope)
        {
            // Get the filters from all of the page parts
            FormSurface surface = FormSurfaceHelpers.ReadSurface(ConfigurationStorageService.Instance.GetConfigurationData(userContext, pageId), pageId, false, false);
            // Personalized filters come first. Filters from the page's chart sources then fill in
            // only the names the personalized filters do not already define.
            AbstractDataFilter[] filterFromPageParts = GetFiltersFromPageParts(userContext, surface);

            // No partId is passed here, so the Part branch of the query matches only rows with a
            // null part id, alongside all Page rows.
            Personalization[] personalizations = LoadPersonalizationForScope(userContext, folderId, pageId, PersonalizationScope.Part, userScope);
            
            AbstractDataFilter[] filterTweak = GetDataFilters(personalizations);

            return DedupeFilters(filterFromPageParts, filterTweak);

        }

        /// <summary>
        /// This is the method for saving a single filter value with default setting and going straight to the DB. 
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        /// <param name="pageId"></param>
        /// <param name="partId"></param>
        /// <param name="filter"></param>
        public void SaveFilterElement(AbstractUserContext userContext, string folderId, string pageId, string partId, AbstractDataFilter filter)
        {
            IDataFilterValue value = filter.Value;

            // Scope and user scope come from the filter value itself, not from the caller.
            PersonalizationScope scope = value.PersonalizationScope.Scope;
            PersonalizationUserScope userScope = value.PersonalizationScope.UserScope;
            DataPair valuePair = new DataPair
            {
                Name = filter.Name,
                OutputValue = value
            };
            SavePersonalization(userContext, valuePair, folderId, pageId, scope, userScope, partId);
        }

        /// <summary>
        /// This is the method for saving a single filter value in session scope
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        /// <param name="pageId"></param>
        /// <param name="partId"></param>
        /// <param name="filter"></param>
        public void SaveFilterElementForSession(AbstractUserContext userContext, string folderId, string pageId, string partId, PersonalizationScope scope, AbstractDataFilter filter)
        {
            // For session saves, the whole filter is stored as the value, while SaveFilterElement
            // stores only filter.Value.
            DataPair valuePair = new DataPair
            {
                Name = filter.Name,
                OutputValue = filter
            };

            SavePersonalization(userContext, valuePair, folderId, pageId, scope, PersonalizationUserScope.Session, partId);
        }

        /// <summary>
        /// This is the main call to get the personalization set for a given part 
        /// ( it first finds the personalization scoped for the page level, and then filters for the part level, overwriting the page level key if there is overlap).
        /// After the page level and part level is found, it filters for user level personalization, and then all user level personalizations, with all user
        /// overwriting the user level.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        /// <param name="pageId"></param>
        /// <param name="partId"></param>
        /// <param name="userScope"></param>
        public DataPair[] GetPersonalizations(AbstractUserContext userContext, string folderId, string pageId, string partId, PersonalizationUserScope userScope = PersonalizationUserScope.AllUsers)
        {
            Personalization[] personalizations = LoadPersonalizationForScope(userContext, folderId, pageId, PersonalizationScope.Part, userScope, partId);

            return DedupeAndGetValues(personalizations, true);
        }

        /// <summary>
        /// This is the main call to get the personalization set for a given page
        /// ( it first finds the personalization scoped for the page level, and then filters for the part level, overwriting the page level key if there is overlap).
        /// After the page level and part level is found, it filters for user level personalization, and then all user level personalizations, with all user
        /// overwriting the user level.
        /// </summary>
        public DataPair[] GetPersonalizationsForPage(AbstractUserContext userContext, string folderId, string pageId, PersonalizationUserScope userScope = PersonalizationUserScope.AllUsers)
        {
            GetFilterElementsForPage(userContext, folderId, pageId, userScope);
            Personalization[] personalizations = LoadPersonalizationForScope(userContext, folderId, pageId, PersonalizationScope.Part, userScope);
            return DedupeAndGetValues(personalizations);
        }

        /// <summary>
        /// Bulk data method for personalizations. Loads all personalizations for a given page
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        /// <param name="pageId"></param>
        /// <param name="userScope"></param>
        public PagePersonalizationModel GetPagePersonalizationModel(AbstractUserContext userContext, string folderId, string pageId, PersonalizationUserScope userScope = PersonalizationUserScope.AllUsers)
        {
            DataPair[] pagePersonalizations = GetFilterElementsForPage(userContext, folderId, pageId, userScope)
                                              .Select(filter => new DataPair(filter.Name, filter))
                                              .ToArray();

            FormSurface surface = FormSurfaceHelpers.ReadSurface(ConfigurationStorageService.Instance.GetConfigurationData(userContext, pageId), pageId, false, false);

            Dictionary<string, DataPair[]> partPersonalizations = new Dictionary<string, DataPair[]>();
            // ToArray forces the lazy Select to run so the dictionary gets filled. The return
            // value is discarded. Dictionary.Add throws if two parts share a ComponentId.
            surface.EnumerateChildren<SilverPart>().Select(part =>
            {
                string id = part.ComponentId;
                var pairs = GetPersonalizations(userContext, folderId, pageId, id, userScope);
                partPersonalizations.Add(id, pairs);
                return pairs;
            }).ToArray();
            return new PagePersonalizationModel
            {
                Page = pagePersonalizations,
                Parts = partPersonalizations
            };
        }

        /// <summary>
        /// Used to clear personalization by chart reset options
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="chartResetOption"></param>
        /// <param name="partId"></param>
        /// <param name="pageId"></param>
        public void ClearPersonalizationByResetOption(AbstractUserContext userContext,
                                                    ChartResetOptions chartResetOption,
                                                    string partId,
                                                    string pageId)
        {
            PersonalizationUserScope userScope = PersonalizationUserScope.User;
            PersonalizationScope personalizationScope = PersonalizationScope.Part;

            // The query always matches on page id. Which other fields are added depends on the
            // reset option below.
            List<WhereCondition> whereConditions = new List<WhereCondition>() {
                new FieldWhereCondition(dbDriver.GetSafeFieldName("page_id", false), QueryMatchType.Equals, pageId)
            };

            // Mapping of reset options: per part for the current user gives Part scope, User
            // scope, and a part id and account filter. Part for all users gives Part scope,
            // AllUsers, and a part id filter. Page for the current user gives Page scope, User
            // scope, and an account filter. Page for all users gives Page scope and AllUsers. Any
            // other option keeps the Part and User defaults and adds no part or account filter.
            if (chartResetOption == ChartResetOptions.ResetPartForCurrentUser)
            {
                userScope = PersonalizationUserScope.User;
            }
            else if (chartResetOption == ChartResetOptions.ResetPartForAllUsers)
            {
                userScope = PersonalizationUserScope.AllUsers;
            }
            else if (chartResetOption == ChartResetOptions.ResetPageForCurrentUser)
            {
                personalizationScope = PersonalizationScope.Page;
            }
            else if (chartResetOption == ChartResetOptions.ResetPageForAllUsers)
            {
                personalizationScope = PersonalizationScope.Page;
                userScope = PersonalizationUserScope.AllUsers;
            }

            if (chartResetOption == ChartResetOptions.ResetPartForCurrentUser
                || chartResetOption == ChartResetOptions.ResetPartForAllUsers)
            {
                whereConditions.Add(new FieldWhereCondition(dbDriver.GetSafeFieldName("part_id", false), QueryMatchType.Equals, partId));
            }

            if (chartResetOption == ChartResetOptions.ResetPartForCurrentUser
                || chartResetOption == ChartResetOptions.ResetPageForCurrentUser)
            {
                whereConditions.Add(new FieldWhereCondition(dbDriver.GetSafeFieldName("account_id", false), QueryMatchType.Equals, userContext.GetAccount().GetEntityId()));
            }

            whereConditions.Add(new FieldWhereCondition(dbDriver.GetSafeFieldName("user_scope", false), QueryMatchType.Equals, userScope));
            whereConditions.Add(new FieldWhereCondition(dbDriver.GetSafeFieldName("scope", false), QueryMatchType.Equals, personalizationScope));

            // only the first match is used.
            Personalization personalization = orm.Fetch(whereConditions.ToArray(), false, false)?.FirstOrDefault();

            if (personalization != null)
            {
                // Only resetting the filters, not the view settings.
                ClearOrUpdatePersonalization(personalization, PersonalizationArea.DataFilters);

                ClientEventsService.SendEvent("PERSONALIZATION_CLEARED_" + pageId, new PersonalizationClearedEvent() { Personalization = personalization });
            }
        }

        /// <summary>
        /// Clear personalization of the specified area for a given page or part 
        ///     Defaults
        ///             - PersonalizationUserScope.User
        ///             - PersonalizationArea.DataFilters
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        /// <param name="pageId"></param>
        /// <param name="partId"></param>
        /// <param name="scope"></param>
        /// <param name="userScope"></param>
        /// <param name="area"></param>
        public void ClearPersonalizationValuesByArea(AbstractUserContext userContext, string folderId, string pageId, string partId, 
                                                     PersonalizationScope scope, PersonalizationUserScope userScope = PersonalizationUserScope.User,
                                                     PersonalizationArea area = PersonalizationArea.DataFilters)
                                                     
        {
            String accountId = userContext.GetAccount().GetEntityId();

            // Session values are never in the database, so there is nothing to clear.
            if (userScope == PersonalizationUserScope.Session)
            {
                return;
            }

            Personalization personalization;
            WhereCondition[] conditions = new WhereCondition[]{
                new FieldWhereCondition(dbDriver.GetSafeFieldName("page_id", false), QueryMatchType.Equals, pageId),
            };

            // If partId is empty, Part scope clears a row from the whole page, not from one part.
            if (scope.Equals(PersonalizationScope.Part) && !string.IsNullOrEmpty(partId))
            {
                conditions = conditions.Add(new FieldWhereCondition(dbDriver.GetSafeFieldName("part_id", false), QueryMatchType.Equals, partId));
            }

            OrWhereSet secondaryQueryForPagesAndParts = new OrWhereSet(
                new AndWhereSet(
                    new FieldWhereCondition(dbDriver.GetSafeFieldName("user_scope", false), QueryMatchType.Equals, PersonalizationUserScope.User),
                    new FieldWhereCondition(dbDriver.GetSafeFieldName("account_id", false), QueryMatchType.Equals, accountId)
                ),
                new FieldWhereCondition(dbDriver.GetSafeFieldName("user_scope", false), QueryMatchType.Equals, PersonalizationUserScope.AllUsers)
            );

            conditions = conditions.Add(secondaryQueryForPagesAndParts);
            conditions = conditions.Add(new FieldWhereCondition(dbDriver.GetSafeFieldName("scope", false), QueryMatchType.Equals, scope));
            conditions = conditions.Add(new FieldWhereCondition(dbDriver.GetSafeFieldName("user_scope", false), QueryMatchType.Equals, userScope));

            // only the first match is used.
            try
            {
                // Ordering by the UserScope enum value makes the choice predictable when both a
                // User row and an AllUsers row match. Only that one row is cleared.
                personalization = orm.Fetch(conditions, false, false)
                    .OrderBy(p13n => p13n.UserScope)
                    .ToArray()
                    .FirstOrDefault();
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex, "Problem loading personalization");
                throw;
            }
            
            if (personalization != null)
            {
                ClearOrUpdatePersonalization(personalization, area);

                ClientEventsService.SendEvent("PERSONALIZATION_CLEARED_" + pageId, new PersonalizationClearedEvent() { Personalization = personalization });
            }
        }

        /// <summary>
        /// Removes certain values from a personalization
        /// </summary>
        /// <param name="personalization"></param>
        /// <param name="area"></param>
        private void ClearOrUpdatePersonalization(Personalization personalization, PersonalizationArea area)
        {
            if (personalization == null)
            {
                return;
            }

            // only removes the selected sections and leaves the rest
            personalization.Data =  personalization.Data.Where((data)=>
            {
                var filterAsP13n = data.OutputValue as IPersonalizationValue;
                return filterAsP13n == null || filterAsP13n.Area != area;
            }).ToArray();

            // A row left with no pairs is deleted rather than stored empty.
            if(personalization.Data.Length == 0)
            {
                RemovePersonalization(personalization);
                return;
            }

            try
            {
                orm.Store(personalization);
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex, "Failed deleting personalization");
                throw;
            }
        }

        /// <summary>
        /// Extracts an array of data filters from the personalizations.
        /// </summary>
        /// <param name="personalizations">The personalizations containing the filters.</param>
        /// <returns>Array of <see cref="AbstractDataFilter"/> objects.</returns>
        public static AbstractDataFilter[] GetDataFilters(Personalization[] personalizations)
        {
            var personalizationPairs = personalizations.SelectMany(personalization => (personalization.Data));
            return personalizationPairs.Select(pair => pair.OutputValue as AbstractDataFilter).SkipNulls().ToArray();
        }

        /// <summary>
        /// Extracts an array of data filters from the personalization data.
        /// </summary>
        /// <param name="personalizationData"></param>
        /// <returns></returns>
        public static AbstractDataFilter[] GetDataFilters(DataPair[] personalizationData)
        {
            return personalizationData.Select(DataFilterHelper.GetDataFilter).SkipNulls().ToArray();
        }

        /// <summary>
        /// Combines two arrays of filters, making sure that no items from the first array are duplicated.
        /// </summary>
        /// <param name="startingSet">This first set of filters.</param>
        /// <param name="prioritizedSet">Items from this set get added first.</param>
        /// <returns>The combined set.</returns>
        public static AbstractDataFilter[] DedupeFilters(AbstractDataFilter[] startingSet, AbstractDataFilter[] prioritizedSet)
        {
            if (prioritizedSet == null)
            {
                return startingSet;
            }

            // Names in prioritizedSet win. Entries from startingSet are kept only when their name
            // is absent, and they are placed after the prioritized entries. Example: starting {A, B}
            // and prioritized {B, C} give {B, C, A}.
            IEnumerable<string> prioritizedNames = prioritizedSet.Select(tweak => tweak.Name);
            List<AbstractDataFilter> finalSet = prioritizedSet.ToList();
            finalSet.AddRange(startingSet.Where(tweak => !prioritizedNames.Contains(tweak.Name)));
            return finalSet.ToArray();
        }

        /// <summary>
        /// Merges each item of the prioritized set into the starting set.
        /// </summary>
        /// <param name="startingSet">This first set of pairs.</param>
        /// <param name="prioritizedSet">Items from this set replace or are added to the starting set.</param>
        /// <returns>The combined set.</returns>
        public static DataPair[] Dedupe(DataPair[] startingSet, DataPair[] prioritizedSet)
        {
            if (prioritizedSet == null)
            {
                return startingSet;
            }

            // All prioritized items are merged into the startingSet in a single pass.
            return ReplaceOrAddValue(startingSet, prioritizedSet);
        }

        private static DataPair[] DedupeAndGetValues(Personalization[] personalizations, bool forPart = false)
        {
            // Page-level values are built first: the all-users page pairs are merged with this
            // user's page pairs.
            DataPair[] allPagePersonalizations = personalizations.Where(item => item.UserScope.Equals(PersonalizationUserScope.AllUsers) && item.Scope.Equals(PersonalizationScope.Page)).SelectMany(item => item.Data).ToArray();
            DataPair[] userPagePersonalizations = personalizations.Where(item => item.UserScope.Equals(PersonalizationUserScope.User) && item.Scope.Equals(PersonalizationScope.Page)).SelectMany(item => item.Data).ToArray();
            DataPair[] pagePersonalizations = allPagePersonalizations.Merge(userPagePersonalizations);

            // For a page, only page-scoped rows count. Part rows that were loaded are ignored.
            if (!forPart)
            {
                return pagePersonalizations;
            }

            DataPair[] allPartPersonalizations = personalizations.Where(item => item.UserScope.Equals(PersonalizationUserScope.AllUsers) && item.Scope.Equals(PersonalizationScope.Part)).SelectMany(item => item.Data).ToArray();
            DataPair[] userPartPersonalizations = personalizations.Where(item => item.UserScope.Equals(PersonalizationUserScope.User) && item.Scope.Equals(PersonalizationScope.Part)).SelectMany(item => item.Data).ToArray();
            DataPair[] partPersonalizations = allPartPersonalizations.Merge(userPartPersonalizations);
            // DistinctBy keeps the first pair with each name. After merging, whichever pair ends
            // up earlier in the array for a shared name is the one returned.
            return  pagePersonalizations.Merge(partPersonalizations).DistinctBy(item => item.Name).ToArray();
        }

        /// <summary>
        /// Takes an array of pairs that will be the potential set of pair (starting values) and then dedupes that value with the new value following the
        /// First match semantic
        /// </summary>
        /// <param name="pairs"></param>
        /// <param name="newPair"></param>
        /// <returns></returns>
        public static DataPair[] ReplaceOrAddValue(DataPair[] pairs, params DataPair[] newPair)
        {
            // The result depends on Merge for both ordering and replacement of pairs with the same
            // name. Callers such as SavePersonalization rely on this to overwrite a value by name.
            return pairs.Merge(newPair); 
        }

        /// <summary>
        /// Grabs all the linked data sources in a page and returns the available filters.
        /// </summary>
        private AbstractDataFilter[] GetFiltersFromPageParts(AbstractUserContext userContext, string pageId)
        {
            FormSurface surface = FormSurfaceHelpers.ReadSurface(ConfigurationStorageService.Instance.GetConfigurationData(userContext, pageId), pageId, false, false);
            return GetFiltersFromPageParts(userContext, surface);
        }

        private static AbstractDataFilter[] GetFiltersFromPageParts(AbstractUserContext userContext, FormSurface surface)
        {
            SilverPart[] pageParts = surface.EnumerateChildren<SilverPart>().ToArray();
            // When several parts expose a filter with the same name, only the first one found is
            // kept.
            return pageParts.Select(part => GetFiltersOptionsForDataSource(userContext, part)).ToArray()
                            .SelectMany(filter => filter)
                            .DistinctBy(filter => filter.Name).ToArray();
        }

        private static AbstractDataFilter[] GetFiltersOptionsForDataSource(AbstractUserContext userContext, SilverPart pagePart)
        {
            if (pagePart is ChartPart chartPart)
            {
                // A chart with a data flow id uses the flow inputs. Otherwise it uses its report's
                // filters. Parts that are not charts contribute no filters.
                if (!string.IsNullOrEmpty(chartPart.ChartDataFlowId))
                {
                    return GetChartFlowFilterOptions(userContext,chartPart.ChartDataFlowId);
                }
                else
                {
                    return GetChartReportFilterOptions(userContext, chartPart.ReportId);
                }
            }
            return new AbstractDataFilter[0];
        }

        /// <summary>
        /// This method gets the available filters for a given report.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="reportId"></param>
        public static AbstractDataFilter[] GetChartReportFilterOptions(AbstractUserContext userContext, string reportId)
        {
            // An empty report id yields no filters, so the report is not loaded.
            if (string.IsNullOrEmpty(reportId))
            {
                return new AbstractDataFilter[0];
            }

            var report = ReportHelper.LoadReport(userContext, reportId);
            var inputFilters = report.Filters;

            AbstractDataFilter[] availableFilters = DataFilterHelper.GetFromReportFilters(inputFilters);
            return availableFilters;
        }

        /// <summary>
        /// This method gets the available filters for a given flow.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="flowId"></param>
        public static AbstractDataFilter[] GetChartFlowFilterOptions(AbstractUserContext userContext, string flowId)
        {
            if (string.IsNullOrEmpty(flowId))
            {
                return new AbstractDataFilter[0];
            }
            var flowData = ConfigurationStorageService.Instance.GetByID(userContext, flowId);
            var xml = FlowEngine.GetFlow(flowId).InputData;
            IEnumerable<DataDescription> inputFilters = FlowEngine.GetFlow(flowId).GetFlowInputs();

            // Each flow input becomes a filter named after its display name. Inputs whose type
            // gets no filter from DataFilterHelper come back null and are dropped.
            return inputFilters.Select(input =>
                                                {
                                                    string name = input.DisplayName;
                                                    Type type = input.Type.GetNativeType();
                                                    return DataFilterHelper.GetFilterForTypes(name, type);
                                                }).SkipNulls().ToArray();
            
        }

        internal static void SendClientEvents(string pageId, Personalization[] personalization, bool forceSend = false)
        {
            string id = pageId;
            AbstractUserContext currentUser = UserContextHolder.GetCurrent();
            // All-users changes are sent on the page id channel so every client viewing the page
            // receives them. User changes are sent only to the current account.
            Personalization[] accountPersonalizations = personalization.Where(p => p.UserScope == PersonalizationUserScope.AllUsers).ToArray();
            // With forceSend, both events are sent even when there are no matching rows, for
            // example so clients can clear their state.
            if (forceSend || accountPersonalizations.Any())
            {
                PersonalizationChangeEvent message = new PersonalizationChangeEvent
                {
                    Personalizations = accountPersonalizations.ToArray()
                };

                ClientEventsService.SendEvent(id, message);
            }

            Personalization[] userPersonalizations = personalization.Where(p => p.UserScope == PersonalizationUserScope.User).ToArray();
            if (forceSend || userPersonalizations.Any())
            {
                PersonalizationChangeEvent message = new PersonalizationChangeEvent
                {
                    Personalizations = userPersonalizations
                };

                ClientEventsService.SendEvent(currentUser.GetAccount().AccountID, id, message);
            }
        }

        public Personalization[] SavePersonalizations(AbstractUserContext userContext, Personalization[] personalizations)
        {
            // Only the first data pair of each incoming item is saved. The remaining pairs in
            // item.Data are not passed on.
            var result = personalizations.Select(item => SavePersonalization(userContext, item.Data.FirstOrDefault(), item.FolderId, item.PageId, item.Scope, item.UserScope, item.PartId)).ToList();

            if (!result.Any())
            {
                return result.ToArray();
            }

            // Client events go to the first item's page, even when the items span several pages.
            string pageId = personalizations.FirstOrDefault()?.PageId;
            SendClientEvents(pageId, result.ToArray());

            return result.ToArray();
        }

        private void RemovePersonalization(Personalization personalization)
        {
            if (personalization == null)
            {
                return;
            }

            try
            {
                orm.Delete(personalization);
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex, "Failed deleting personalization");
                throw;
            }
        }

        /// <summary>
        /// The pair named like value is removed from each row. Rows that still hold data are
        /// returned for the caller to store, and rows left empty are deleted immediately, before
        /// that store happens.
        /// </summary>
        private List<Personalization> DeterminePersonalizatonToStoreOrRemove(IEnumerable<Personalization> personalizations, DataPair value)
        {
            var P13nsToSave = new List<Personalization>();
            foreach (var p13n in personalizations ?? new Personalization[0])
            {
                // remove pair
                p13n.Data = p13n.Data?.Where(t => t.Name != value?.Name).ToArray();
                // determine if to store or delete
                if (p13n.Data?.Any()== true)
                {
                    P13nsToSave.Add(p13n);
                }
                else
                {
                    RemovePersonalization(p13n);
                }
            }

            return P13nsToSave;
        }
    }
}
