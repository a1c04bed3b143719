/*
 * Builds and runs entity text searches, pages results gathered from registered search handlers,
 * and maps system folders to fixed IDs. SearchEntities strips inline folder: and below: tokens
 * from the search text and collects where conditions into one list. That list is ANDed onto a
 * select statement with folder security. The query runs against the shared entity header table or
 * a single type's own table, and the results are de-duplicated, filtered and ranked by how well
 * the name matches. SearchPlatformEntity changes the shared maxResults field while it queries each
 * handler, and puts the old value back before each normal return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Services.Modules;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Threading;

namespace TorveNor.ServiceLayer.Services.Folder
{
	public partial class FolderService : BaseEntityService<Folder>, IFolderService
	{
		/// <summary>
		/// Every condition gathered below is ANDed into one set, capped at MAX_SEARCH_RESULT rows,
		/// and any filters are applied after that. The rows are then de-duplicated by Id plus
		/// TypeName. Results whose TypeName or ExtensionTypeName cannot be resolved to a type are
		/// dropped.
		/// </summary>
		internal static EntityHeaderData[] SearchEntities(AbstractUserContext userContext, string textToSearch, EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore, DateTime? createdAfter, bool createdByMe, bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags, string rootFolderId, FolderSearchType? folderSearchType, string[] filters)
		{
			if (userContext == null)
			{
				throw new ArgumentNullException("userContext");
			}
			if (textToSearch == null)
			{
				throw new ArgumentNullException("textToSearch");
			}

			PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
			// When no entity types are given and the portal disables text search, an empty array
			// is returned before any query is built.
			if (ArrayUtilities.IsEmpty(entityType) && settings.DisableTextSearch)
			{
				return new EntityHeaderData[0];
			}

			List<EntityHeaderData> returnList = new List<EntityHeaderData>();
			List<WhereCondition> whereConditionList = new List<WhereCondition>();
			// Full-text matching is used only when both the constant and the stored setting allow
			// it. The single-type table path below can switch it off again.
			bool hasFullTextIndex = USE_FULL_TEXT_SEARCH && Settings.GetSettings().FullTextSearch == FullTextStatus.Enabled;
			string tableName = "entity_header_data";
			string primaryKeyColumnName = "id";

			CompositeSelectStatement statement = null;

			if (ArrayUtilities.IsEmpty(entityType))
			{
				statement = BuildSelectEntitiesAndFolderSecurity(tableName, "entity", primaryKeyColumnName);
			}
			else if (entityType.Length == 1)
			{
				// A single plain type with no filters can stay on the shared header table when
				// full text is available; a type-name condition then narrows it. Any other
				// single-type case falls through to that type's own table.
				if (ArrayUtilities.IsEmpty(filters) && hasFullTextIndex && string.IsNullOrEmpty(entityType.First().ExtensionTypeName))
				{
					statement = BuildSelectEntitiesAndFolderSecurity(tableName, "entity", primaryKeyColumnName);

					whereConditionList.Add(new FieldWhereCondition("entity.entity_type_name", QueryMatchType.Equals, entityType.First().EntityTypeName));
				}
				else
				{//get table based on data type being queried
					// If the type has no ORM entity attribute or no table name, tableName stays
					// "entity_header_data" and the later header-table logic still applies.
					Type type = TypeUtilities.FindTypeByFullName(entityType[0].EntityTypeName, true);
					ORMEntityAttribute ormEntityAttribute = ORMEntityAttribute.Of(type);
					if (ormEntityAttribute != null)
					{
						tableName = ormEntityAttribute.GetTableName(type);
						if (!string.IsNullOrEmpty(tableName))
						{
							DataMemberAccessor dataMemberAccessor = ORMPrimaryKeyFieldAttribute.GetPrimaryKeyPropertyInfo(type);
							primaryKeyColumnName = ORMPrimaryKeyFieldAttribute.GetPrimaryKeyAttribute(type).GetFieldName(dataMemberAccessor);
							// A dedicated type table is not assumed to have a full-text index, so
							// name matching falls back to the ContainsWithoutCase conditions.
							hasFullTextIndex = false;
						}
					}

					statement = BuildSelectEntitiesAndFolderSecurity(tableName, "entity", primaryKeyColumnName);

					if (!string.IsNullOrEmpty(entityType.First().ExtensionTypeName))
					{
						whereConditionList.Add(new FieldWhereCondition("entity.extension_id_type", QueryMatchType.Equals, entityType.First().ExtensionTypeName));
					}
				}
			}
			else
			{
				// Extension data can only be searched for one type at a time, so mixing several
				// types with any extension type is rejected.
				if (entityType.Any(t => !string.IsNullOrEmpty(t.ExtensionTypeName)))
				{
					throw new BusinessRuleException(
						"Cannot search for multiple types when specifying extension data");
				}

				statement = BuildSelectEntitiesAndFolderSecurity(tableName, "entity", primaryKeyColumnName);

				if (ArrayUtilities.IsNotEmpty(filters))
				{
					foreach (string filterType in filters)
					{
						// Each filter type is instantiated only to ask whether it would change the
						// query. A filter that would change it cannot be combined with several
						// entity types.
						Type type = TypeUtilities.FindTypeByFullName(filterType, true);
						if (type != null)
						{
							if(Activator.CreateInstance(type) is IEntitySearchOnServerFilter filterToCheck && filterToCheck.ModifiesDatabaseQuery(statement))
							{
								throw new LoggedException("Cannot specify more than one type and use filters.");
							}
						}
					}
				}
				// The type names are ORed, so a row matches if it has any of the requested types.
				var whereList = new List<WhereCondition>();
				foreach (var type in entityType)
				{
					whereList.Add(new FieldWhereCondition("entity.entity_type_name", QueryMatchType.Equals,
												   type.EntityTypeName));
				}

				if (whereList.Count > 0)
				{
					whereConditionList.Add(new OrWhereSet(whereList.ToArray()));
				}
			}

			try
			{
				// The split is taken once from the original text, so removing tokens from
				// textToSearch does not affect this loop. For example, "report below:a%20b" sets
				// rootFolderId to "a b" and the mode to FolderAndSubFolders, and leaves "report "
				// to search.
				foreach (var word in textToSearch.Split(' '))
				{
					if (word.ToLower().StartsWith("folder:"))
					{
						rootFolderId = Uri.UnescapeDataString(word.Replace("folder:", ""));
						folderSearchType = FolderSearchType.FolderOnly;
						textToSearch = textToSearch.Replace(word, "");
					}
					else if (word.ToLower().StartsWith("below:"))
					{
						rootFolderId = Uri.UnescapeDataString(word.Replace("below:", ""));
						folderSearchType = FolderSearchType.FolderAndSubFolders;
						textToSearch = textToSearch.Replace(word, "");
					}
				}
				// Add where conditions
				// Name
				if (hasFullTextIndex)
				{
					whereConditionList.AddRange(FullTextContainsWhereCondition.CreateFiltersFromText(textToSearch));
				}
				else
				{
					string nameConditionText = "";
					foreach (string tempString in textToSearch.Split(' ')) 
					{
						// Search operator words and search: tokens are not part of the name text.
						if (tempString.ToLower().Equals("-any") || tempString.ToLower().Equals("-or") || tempString.ToLower().Equals("-all") || tempString.ToLower().Equals("-and") || tempString.ToLower().StartsWith("search:")) 
						{
							continue;
						}
						// type: tokens only narrow by short type name on the header table. On a
						// type's own table they are simply dropped.
						if (tempString.ToLower().StartsWith("type:"))
						{
							if (tableName.Equals("entity_header_data"))
							{
								string searchType = tempString.ToLower().Replace("type:", "");
								whereConditionList.Add(new FieldWhereCondition("entity.entity_type_short_name", QueryMatchType.Contains, searchType));
							}
						}
						else
						{
							// Tokens are re-joined with single spaces and their quotes are
							// removed. For example, "\"quarterly report\" type:form" gives the
							// name text "quarterly report" plus a type condition of "form".
							var prepend = string.IsNullOrEmpty(nameConditionText) ? "" : " ";
							if (tempString.Contains("\""))
							{
								nameConditionText += prepend + tempString.Replace("\"", "");
							}
							else {
								nameConditionText += prepend + tempString.Replace("\"", "");
							}
						}
					}

					var whereSetList = new List<WhereCondition>();

					whereSetList.Add(new FieldWhereCondition("entity.entity_name", QueryMatchType.ContainsWithoutCase, nameConditionText));

					if (searchDescription)
					{
						// The description is matched against the whole remaining text, operator
						// tokens included. It is ORed with the name condition, so either one can
						// match.
						whereSetList.Add(
							 new FieldWhereCondition("entity.entity_description", QueryMatchType.ContainsWithoutCase, textToSearch) { FieldConverter = new TextFieldConverter() });
					}
					
					whereConditionList.Add(new OrWhereSet(whereSetList.ToArray()));
				}

				// Root folder
				if(string.IsNullOrWhiteSpace(rootFolderId) == false)
				{
					// If a root folder is given without a mode, only the folder itself is
					// searched.
					FolderSearchType effectiveSearchType = folderSearchType ?? FolderSearchType.FolderOnly;

					List<WhereCondition> folderConditionList = new List<WhereCondition>();

					if (effectiveSearchType == FolderSearchType.FolderOnly || (effectiveSearchType == FolderSearchType.FolderAndSubFolders))
					{
						folderConditionList.Add(new FieldWhereCondition("entity.entity_folder_id", QueryMatchType.Equals, rootFolderId) { FieldConverter = new KeyFieldConverter() });
					}
					// The left join matches folder_xref rows whose parent is the root folder and
					// whose child is the entity's folder. The condition added next keeps only
					// entities for which such a row exists, which restricts results to descendant
					// folders.
					if ((effectiveSearchType == FolderSearchType.FolderAndSubFolders) || (effectiveSearchType == FolderSearchType.SubFoldersOnly))
					{
						var tableDef = new CompositeSelectStatement.TableDefinition(FolderParentXref.GetTableName(), "folder_xref")
						{
							AllFields = false
						};
						statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftJoin,
							tableDef, new AndWhereSet(new FieldToFieldWhereCondition("folder_xref.child_folder_id", "entity.entity_folder_id", QueryMatchType.Equals) { FieldConverter = new KeyFieldConverter() }, new FieldWhereCondition("folder_xref.folder_id", QueryMatchType.Equals, rootFolderId) { FieldConverter = new KeyFieldConverter() })));
						folderConditionList.Add(new FieldToFieldWhereCondition("folder_xref.child_folder_id", "entity.entity_folder_id", QueryMatchType.Equals) { FieldConverter = new KeyFieldConverter() });
					}
					// With FolderAndSubFolders, the direct-folder and descendant conditions are
					// ORed. If no condition was added, no folder restriction applies.
					if (folderConditionList.Count == 1)
					{
						whereConditionList.Add(folderConditionList[0]);
					}
					else if (folderConditionList.Count > 1)
					{
						whereConditionList.Add(new OrWhereSet(folderConditionList.ToArray()));
					}
				}

				if (tableName.Equals("entity_header_data"))
				{
					var excludedFromSearchList = new List<WhereCondition>();
					excludedFromSearchList.Add(new FieldWhereCondition("entity.excluded_from_search", QueryMatchType.IsNull, true));
					excludedFromSearchList.Add(new FieldWhereCondition("entity.excluded_from_search", QueryMatchType.Equals, false));
				}

				if (excludeHidden)
				{
					whereConditionList.Add(new FieldWhereCondition("entity.hidden", QueryMatchType.Equals, false));
				}

				// Both created-date bounds are strict, so an entity created exactly at a bound is
				// excluded.
				if (createdBefore != null)
				{
					whereConditionList.Add(new FieldWhereCondition("entity.created_on_date", QueryMatchType.LessThan, createdBefore.Value));
				}
				if (createdAfter != null)
				{
					whereConditionList.Add(new FieldWhereCondition("entity.created_on_date", QueryMatchType.GreaterThan, createdAfter.Value));
				}
				if (createdByMe)
				{
					whereConditionList.Add(new FieldWhereCondition("entity.created_by", QueryMatchType.Equals, userContext.GetAccount().EmailAddress));
				}
				if (lastUpdatedByMe)
				{
					whereConditionList.Add(new FieldWhereCondition("entity.modified_by", QueryMatchType.Equals, userContext.GetAccount().EmailAddress));
				}

				if (updatedAfter != null)
				{
					whereConditionList.Add(new FieldWhereCondition("entity.modified_date", QueryMatchType.GreaterThan, updatedAfter.Value));
				}

				if(notUpdatedAfter != null)
				{
					// The not-updated bound is inclusive, unlike updatedAfter, which is strict.
					whereConditionList.Add(new FieldWhereCondition("entity.modified_date", QueryMatchType.LessThanOrEqualTo, notUpdatedAfter.Value));
					}

				// Tags
				if (ArrayUtilities.IsNotEmpty(tags))
				{

					List<WhereCondition> tagList = new List<WhereCondition>();
					// Tags are ORed: any one tag contained in all_tags_data is enough. Blank tags
					// are skipped.
					foreach (string tag in tags)
					{
						if (!string.IsNullOrWhiteSpace(tag))
						{
							tagList.Add(
								new FieldWhereCondition("all_tags_data", QueryMatchType.Contains, tag));
						}
					}
					if (tagList.Count != 0) {	//adding an empty OrWhereSet made all searches fail.
						whereConditionList.Add(new OrWhereSet(tagList.ToArray()));

					}
				}
			}
			catch (Exception e)
			{
				// Any failure while building conditions is wrapped with the original exception as
				// its inner exception.
				throw new LoggedException("Error building search query", e);
			}

			statement.WhereConditions.WhereConditions.Add(new AndWhereSet(whereConditionList.ToArray()));
			statement.Top = MAX_SEARCH_RESULT;

			if (ArrayUtilities.IsNotEmpty(filters))
			{
				EntitySearchHelper.ApplyFilters(statement, filters);
			}

			EntityHeaderData[] searchedEntities;
			// On a type's own table the query only yields primary keys. The header records are
			// then fetched by those IDs, so rows with a null key are skipped.
			if (!tableName.Equals("entity_header_data"))
			{
				DynamicORM orm = new DynamicORM();

				DataSet results = orm.RunQuery(statement);
				List<string> ids = new List<string>();
				if (results.Tables.Count > 0)
				{
					foreach (DataRow row in results.Tables[0].Rows)
					{
						if (!row.IsNull(primaryKeyColumnName)) // sanity check for debugging
						{
							string id = (string)row[primaryKeyColumnName];
							ids.Add(id);
						}
					}
				}
				ORM<EntityHeaderData> typeOrm = new ORM<EntityHeaderData>();
				searchedEntities = typeOrm.Fetch(ids.ToArray(), false, false);
			}
			else
			{
				searchedEntities = (EntityHeaderData[])folderOrm.Fetch(typeof(EntityHeaderData), statement, false, false);
			}

			//Make the search a union than an intersection.
			foreach (EntityHeaderData header in searchedEntities)
			{
				if (!returnList.Any(e =>
					e.Id == header.Id && e.TypeName == header.TypeName))
				{
					returnList.Add(header);
				}
			}
			// When hidden items are excluded, Assignment entries in "Pending State Change" state
			// are removed as well.
			if (excludeHidden)
			{
				List<EntityHeaderData> pendingApprovalItemResults = new List<EntityHeaderData>();

				pendingApprovalItemResults.AddRange(returnList
					.Where(entityHeaderData => TypeUtilities.FindTypeByFullName(entityHeaderData.TypeName, true) != typeof(Assignment) ||
											   entityHeaderData.State != "Pending State Change").ToArray());
				returnList.Clear();
				returnList.AddRange(pendingApprovalItemResults);
			}

			// Order search results
			// Prefer entities where the entity's name matches the textToSearch.
			var searchResult = returnList
				.Where(se => (string.IsNullOrEmpty(se.TypeName) || TypeUtilities.FindTypeByFullName(se.TypeName, true) != null) &&
					(string.IsNullOrEmpty(se.ExtensionTypeName) || TypeUtilities.FindTypeByFullName(se.ExtensionTypeName, true) != null))
				.OrderBy(o =>
					{
						int indexOf = 1000;
						if (o.EntityName != null)
						{
							indexOf = o.EntityName.IndexOf(textToSearch, StringComparison.OrdinalIgnoreCase);
							if (indexOf == -1) indexOf = 1000;
						}
						return indexOf;
					})
				.ThenBy(m => textToSearch == m.EntityName || (m.EntityName != null && m.EntityName.StartsWith(textToSearch + " ")) ? 0 : 1)
				.ThenBy(l =>
					{
						return l.EntityName?.Length ?? 0;
					})
				.ThenBy(s => s.EntityName);

			return searchResult.ToArray();
		}

		public PlatformEntityData[] SearchPlatformEntity(AbstractUserContext userContext, string textToSearch, EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore, DateTime? createdAfter, bool createdByMe, bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags, string rootFolderId, FolderSearchType? folderSearchType, int desiredResultCount, int startFrom)
		{
			// maxResults is shared state that the handlers may read, so it is set to twice the
			// page size for the handler calls and restored before each normal return.
			int originalMaxResults = maxResults;
			maxResults = desiredResultCount * 2;
			// Go to search handlers next
			List<PlatformEntityData> results = new List<PlatformEntityData>();
			// Handlers are asked in factory order with the same arguments. Earlier handlers win on
			// duplicate Ids, because grouping keeps the first occurrence.
			foreach (SearchHandler searchHandler in SearchHandlerFactory.GetSearchHandlers())
			{
				bool foundCorrectHandler = false;
				PlatformEntityData[] searchResults = searchHandler.SearchEntities(userContext, textToSearch, entityType, excludeHidden,
					searchDescription, createdBefore, createdAfter, createdByMe, lastUpdatedByMe, updatedAfter, notUpdatedAfter, tags, rootFolderId, folderSearchType, out foundCorrectHandler);
				if (searchResults != null)
				{
					foreach (var platformEntity in searchResults)
					{
						// Missing image keys are filled from the image fetcher registered for the
						// result's resolved type. Results whose type cannot be resolved keep an
						// empty key.
						if (string.IsNullOrEmpty(platformEntity.EntityImageId))
						{
							Type type = TypeUtilities.FindTypeByFullName(platformEntity.Type, true);
							if (type != null)
							{
								IPlatformImageFetcher fetcher = PlatformImageFetcherFactory.Instance.GetObject(type);
								if (fetcher != null)
								{
									platformEntity.EntityImageId = fetcher.GetPlatformImageKey(platformEntity.Id, type);
								}
							}
						}
					}

					if (searchResults != null && searchResults.Length > 0)
					{
						results.AddRange(searchResults);
						results = results.GroupBy(s => s.Id).Select(grp => grp.First()).ToList();
					}

					// The loop stops once enough results exist to fill the requested page. For
					// example, startFrom 10 and desiredResultCount 5 need 15 results.
					if (results.Count >= (startFrom + desiredResultCount))
					{
						break;
					}

					// A handler that reports itself as the right one ends the search at once. The
					// accumulated results are returned as they stand, without the paging and
					// description conversion below.
					if (foundCorrectHandler)
					{
						maxResults = originalMaxResults;
						return results.ToArray();
					}
				}
			}

			// Paging is applied in memory: skip startFrom, then keep at most desiredResultCount
			// results.
			results = results.Skip(startFrom).ToList();
			if (results.Count > desiredResultCount)
			{
				results = results.Take(desiredResultCount).ToList();
			}

			foreach (var result in results)
			{
				if (!string.IsNullOrEmpty(result.Description))
				{
					// Descriptions are converted from HTML to plain text only for the page being
					// returned.
					result.Description = StringUtils.HtmlToAscii(result.Description);
				}
			}

			maxResults = originalMaxResults;
			return results.ToArray();
		}

		public string GetSystemFolderID(AbstractUserContext userContext, SystemFolder systemFolder)
		{
			// Each system folder maps to a fixed ID string. Any value not listed throws
			// NotImplementedException instead of returning a default.
			switch (systemFolder)
			{
				case SystemFolder.Accounts:
					return "ACCOUNTS FOLDER";
				case SystemFolder.DataStructures:
					return "DATA STRUCTURES FOLDER";
				case SystemFolder.Groups:
					return "GROUPS FOLDER";
				case SystemFolder.CommonDataElements:
					return "COMMON DATA ELEMENTS FOLDER";
				case SystemFolder.System:
					return "SYSTEM FOLDER";
				case SystemFolder.Components:
					return "COMPONENTS FOLDER";
				case SystemFolder.Users:
					return "USERS HOME FOLDER";
				case SystemFolder.Modules:
					return "MODULES FOLDER";
				case SystemFolder.ExternalServices:
					return "EXTERNAL SERVICES";
				case SystemFolder.UserDefinedFolderTypes:
					return "USER DEFINED_FOLDER_TYPES";
				case SystemFolder.FlowManagement:
					return "FLOW MANAGEMENT FOLDER";
				case SystemFolder.FlowData:
					return "FLOW DATA FOLDER";
				case SystemFolder.FlowAssignments:
					return "FLOW ASSIGNMENTS FOLDER";
				case SystemFolder.Images:
					return "SHARED IMAGES FOLDER";
				default:
					throw new NotImplementedException("System folder '" + systemFolder.ToString() + "' is not handled.");
			}
		}
	}
}
