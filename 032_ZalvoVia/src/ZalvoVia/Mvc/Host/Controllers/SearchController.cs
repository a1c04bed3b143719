/*
 * Backs the advanced search page and the search-box suggestions. SearchEntities turns the form
 * fields into a folder-service search, maps each hit into a report row of named values with one
 * entity action, and renders the rows as a data grid using FolderData's columns. GetSuggestions
 * sends terms that start with a slash or backslash to a folder-path lookup and all others to an
 * entity search. Both lookups return JSON and turn any service failure into an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.Search;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Security;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace ZalvoVia.Mvc.Host.Controllers
{
    public class SearchController : DecisionsController
    {
        public ActionResult AdvancedSearch()
        {
            // The empty form starts with ExcludeHidden set, while SearchEntities itself defaults
            // it to false.
            return View("~/Views/Search/_AdvancedSearch.cshtml", new EntitySearchViewModel { ExcludeHidden = true });
        }

        public ActionResult SearchEntities(string textToSearch, 
            string[] entityType, 
            string[] tags, 
            bool excludeHidden = false, 
            bool searchDescription = false, 
            DateTime? olderThan = null,
            DateTime? newerThan = null,
            bool createdByMe = false,
            bool lastUpdatedByMe = false,
            DateTime? updatedWithinDays = null,
            DateTime? notUpdatedWithinDays = null,
            string folderType = "0",
            string folderId = "0")
        {
            var results = ServiceHolder.FolderService;
            FolderSearchType? folderSearchType = null;
            string searchFolderId = null;
            // folderType "0" limits the search to folderId itself and "1" adds its sub-folders.
            // Any other value leaves both the folder ID and the search type null, so no folder
            // scope is sent. With the defaults, the search covers folder "0" only.
            if (folderType == "0")
            {
                searchFolderId = folderId;
                folderSearchType = FolderSearchType.FolderOnly;
            }
            if (folderType == "1")
            {
                searchFolderId = folderId;
                folderSearchType = FolderSearchType.FolderAndSubFolders;
            }
            // Null text becomes an empty string and null entity types become an empty array, while
            // tags are passed through as given. Each type name becomes an EntityTypeInfo with only
            // its name set.
            var data = results.SearchEntities(ContextHolder.GetCurrentUserContext(), textToSearch ?? string.Empty, (entityType ?? new string[0]).Select(t => new TorveNor.ServiceLayer.Services.Folder.EntityTypeInfo {EntityTypeName = t}).ToArray(), 
                excludeHidden, searchDescription, olderThan, newerThan, createdByMe, lastUpdatedByMe, updatedWithinDays, notUpdatedWithinDays, tags, searchFolderId , folderSearchType);
                
            List<Tuple<string, TorveNor.Design.Report.Service.Comunication.ReportRow>> rows = new List<Tuple<string, TorveNor.Design.Report.Service.Comunication.ReportRow>>();
            foreach (var item in data)
            {
                // The first tuple item is always empty. The row carries nine named values, the
                // entity description as preview text, and a single action keyed by the entity ID
                // and type name.
                rows.Add(new Tuple<string, TorveNor.Design.Report.Service.Comunication.ReportRow>
                    (
                        string.Empty,
                        new TorveNor.Design.Report.Service.Comunication.ReportRow
                        {
                            Data = new[] {
                                new TorveNor.ServiceLayer.Services.ContextData.DataPair { Name = "Id", OutputValue = item.Id},
                                new TorveNor.ServiceLayer.Services.ContextData.DataPair { Name = "EntityName", OutputValue = item.EntityName},
                                new TorveNor.ServiceLayer.Services.ContextData.DataPair { Name = "ModifiedBy", OutputValue = item.ModifiedBy},
                                new TorveNor.ServiceLayer.Services.ContextData.DataPair { Name = "ModifiedDate", OutputValue = item.ModifiedDate},
                                new TorveNor.ServiceLayer.Services.ContextData.DataPair { Name = "CreatedBy", OutputValue = item.CreatedBy},
                                new TorveNor.ServiceLayer.Services.ContextData.DataPair { Name = "CreatedOn", OutputValue = item.CreatedOnDate},
                                new TorveNor.ServiceLayer.Services.ContextData.DataPair { Name = "ShortTypeName", OutputValue = item.ShortTypeName},
                                new TorveNor.ServiceLayer.Services.ContextData.DataPair { Name = "State", OutputValue = item.State},
                                new TorveNor.ServiceLayer.Services.ContextData.DataPair { Name = "Hidden", OutputValue = item.Hidden},
                            },
                            EntityActions = new[]
                            {
                                new EntityReportAction
                                {
                                    EntityID = item.Id,
                                    EntityTypeName = item.TypeName,
                                }
                            },
                            PreviewText = item.EntityDescription,
                        }
                    )
                );
            }

            var tuples = rows.ToArray();
            var dataGrid = new DataGrid {Columns = FolderData.Columns, Rows = tuples};
            var resultsModel = new EntitySearchResultsViewModel {Report = dataGrid};
            return View(resultsModel);
        }

        public ActionResult GetSuggestions(string searchTerm)
        {
            // A null searchTerm throws here, because StartsWith runs before any check.
            if (searchTerm.StartsWith("/") || searchTerm.StartsWith("\\"))
            {
                return GetSuggestionsForPath(searchTerm);
            }
            else
            {
                return GetSuggestionsForEntity(searchTerm);
            }
        }

        public ActionResult GetSuggestionsForPath(string searchTerm)
        {
            var suggestions = new List<EntitySearchSuggestionModel>();
            var results = ServiceHolder.FolderService;
            try
            {
                // Any exception from the path lookup is swallowed, so a bad or unknown path yields
                // an empty JSON list.
                suggestions.AddRange(results.GetFoldersByPath(ContextHolder.GetCurrentUserContext(), searchTerm).Select(f => new EntitySearchSuggestionModel(f) ));
            }
            catch { }
            var tempResult = Json(suggestions);
            return tempResult;
        }

        public ActionResult GetSuggestionsForEntity(string searchTerm)
        {
            var suggestions = new List<EntitySearchSuggestionModel>();
            // A term made only of separators, such as "//", skips the search and returns an empty
            // list, while "a/b" still searches.
            if (searchTerm.Split(new []{ "\\", "/" }, StringSplitOptions.RemoveEmptyEntries).Any())
            {
                var results = ServiceHolder.FolderService;
                var tagService = ServiceHolder.TaggingService;
                try
                {
                    // The positional arguments exclude hidden entities and search descriptions,
                    // with no type, date, user, tag or folder filter. Only the first ten hits are
                    // kept, and each one triggers its own tag lookup. That lookup runs inside the
                    // try, so its failures are swallowed too.
                    suggestions.AddRange(results.SearchEntities(ContextHolder.GetCurrentUserContext(), searchTerm, null, true, true, null, null, false, false, null, null, null, null, null)
                        .Take(10)
                        .Select(e => new EntitySearchSuggestionModel(e, tagService.GetTags(ContextHolder.GetCurrentUserContext(), e.Id, e.TypeName))));
                }
                catch { }
            }

            var tempResult = Json(suggestions);
            return tempResult;
        }
    }
}
