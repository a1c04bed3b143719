/*
 * Builds the report elements for folders. Two join sources add the entity_folder table to a select
 * and expose every mapped Folder column under an "in_" prefix. One custom source returns the
 * current user's favorite folders as objects. The remaining filters narrow a folder select by
 * favorites, contained entity types, assignments, comments or task contacts. Every SQL element
 * works by changing the CompositeSelectStatement passed to Apply: it appends joins to JoinList,
 * conditions to WhereConditions, or field definitions to a table. The join sources use
 * FilterApplies to decide whether they fit a given select. Filters that depend on the user read
 * the current account from UserContextHolder each time they run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.DesignTime;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Services.Core.ReportService.FolderFilters
{
    /// <summary>
    /// Joins the folder that holds each row of a select whose primary table has an entity_folder_id
    /// column and is not entity_folder itself.
    /// </summary>
    [Writable]
    [AutoRegisterReportElement("Join Containing Folder", new string[] {"In Folders"})]
    public class ContainingFolderDataSource : ReportFilterSourceBase
    {
        public ContainingFolderDataSource()
        {
            // FilterApplies compares this Name with the report's existing filters, and Equals
            // compares it between instances, so it identifies the element.
            Name = "Join Containing Folder";
        }
        public override ReportFieldData[] ReportFields
        {
            get
            {
                // Builds one field per Folder data member that carries an ORMFieldAttribute, so
                // the list matches the columns Apply selects.
                List<ReportFieldData> returnFields = new List<ReportFieldData>();
                
                //all folder fields
                DataMemberAccessor[] allFolderFields = DataUtilities.GetDataMemberAccessorsForClass(typeof(Folder), true, false, false);
                foreach (DataMemberAccessor field in allFolderFields)
                {
                    // Members without an ORM field attribute have no column to select, so they are
                    // skipped here and in Apply alike.
                    ORMFieldAttribute ormField = ORMFieldAttribute.Of(field);
                    if (ormField != null)
                    {
                        // The field name must equal the alias Apply gives the joined column ("in_"
                        // + column), or the report field will not resolve; for example, a column
                        // named name becomes "in_name".
                        returnFields.Add(new ReportFieldData("entity_folder", "in_" + ormField.GetFieldName(field), "In " + StringUtils.SplitCamelCaseString(field.Name), field.DataType)
                        {
                            TypeOfFieldConverter = ormField.GetConverter(field).GetType()
                        });
                    }
                }
                return returnFields.ToArray();
            }
        }


        public override void Apply(CompositeSelectStatement statement)
        {
            // Without a primary table there is nothing to join against, so the statement is left
            // unchanged.
            if (statement.PrimaryTable == null) return;
            // The alias is taken before the join is added so that the condition and
            // GetTableDefinition refer to the joined table by that same alias.
            string alias = statement.GetSafeTableAlias("entity_folder");
            // Pairs each primary row with the folder whose folder_id equals its entity_folder_id,
            // comparing the two as keys through KeyFieldConverter.
            WhereCondition matchFolderOfFolder = new FieldToFieldWhereCondition(
                string.Format("{0}.{1}", statement.PrimaryTable.AliasName, "entity_folder_id"),
                string.Format("{0}.{1}", alias, "folder_id"), QueryMatchType.Equals)
            {
                FieldConverter = new KeyFieldConverter()
            };
            // An inner join drops primary rows whose entity_folder_id matches no folder.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, new CompositeSelectStatement.TableDefinition("entity_folder", alias), new AndWhereSet(new WhereCondition[] {matchFolderOfFolder})));
            // Columns are added to the table definition looked up by the same alias, so they are
            // read from the joined copy of entity_folder.
            var folderFields = statement.GetTableDefinition(alias).Fields;

            //all folder fields
            DataMemberAccessor[] allFolderFields = DataUtilities.GetDataMemberAccessorsForClass(typeof(Folder), true, false, false);
            foreach (DataMemberAccessor field in allFolderFields)
            {
                ORMFieldAttribute ormField = ORMFieldAttribute.Of(field);
                if (ormField != null)
                {
                    // Each column gets an "in_" alias so it cannot clash with a primary-table
                    // column of the same name, such as folder_id.
                    folderFields.Add(new CompositeSelectStatement.FieldDefinition(ormField.GetFieldName(field), "in_" + ormField.GetFieldName(field), false));
                }
            }
        }

        // Returns true only when there is a primary table, some selected field is named
        // entity_folder_id (case-insensitive), the report has no filter with this Name yet, and
        // the primary table is not entity_folder. For example, a select on a table that has
        // entity_folder_id and no existing "Join Containing Folder" filter gets the join.
        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            if (jSelect.PrimaryTable == null) return false;
            bool selectHasFolderID = false;
            foreach (var field in jSelect.AllFields)
            {
                if(field.FieldName.ToLower() == "entity_folder_id") selectHasFolderID = true;
            }
            // With no Report attached, only the select itself is checked.
            bool reportHasFilter = Report != null && Report.Filters.Count(f => f.Name == Name) > 0;

            return !reportHasFilter && selectHasFolderID && jSelect.PrimaryTable.TableName != "entity_folder";
        }

        // Two instances count as equal when both are this type and their Names match; the
        // remaining state is not compared.
        public override bool Equals(object b)
        {
            var other = b as ContainingFolderDataSource;
            return other != null && object.Equals(Name, other.Name);
        }
    }
    
    /// <summary>
    /// The same join as ContainingFolderDataSource, used only when the primary table is
    /// entity_folder itself, so a folder is paired with the folder its entity_folder_id points at.
    /// </summary>
    [Writable]
    [AutoRegisterReportElement("Join Parent Folder", new string[] {"In Folders"})]
    public class ContainingFolderForFolderDataSource : ReportFilterSourceBase
    {
        public ContainingFolderForFolderDataSource()
        {
            Name = "Join Parent Folder";
        }
        
        // Used only as the base for the join alias, not as a column name.
        const string ContainingFolderForFolderORMField = "parent_folder";
        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> returnFields = new List<ReportFieldData>();

                //all folder fields
                DataMemberAccessor[] allFolderFields = DataUtilities.GetDataMemberAccessorsForClass(typeof(Folder), true, false, false);
                foreach (DataMemberAccessor field in allFolderFields)
                {
                    ORMFieldAttribute ormField = ORMFieldAttribute.Of(field);
                    if (ormField != null)
                    {
                        returnFields.Add(new ReportFieldData("entity_folder", "in_" + ormField.GetFieldName(field), "In " + StringUtils.SplitCamelCaseString(field.Name), field.DataType)
                        {
                            TypeOfFieldConverter = ormField.GetConverter(field).GetType()
                        });
                    }
                }
                return returnFields.ToArray();
            }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            if (statement.PrimaryTable == null) return;
            // A separate alias is required because the joined table has the same name as the
            // primary one, and SQL needs distinct names for the two copies.
            string alias = statement.GetSafeTableAlias(ContainingFolderForFolderDataSource.ContainingFolderForFolderORMField);
            // Matches the primary folder's entity_folder_id with the joined folder's folder_id.
            WhereCondition matchFolderOfFolder = new FieldToFieldWhereCondition(
                                            string.Format("{0}.{1}", statement.PrimaryTable.AliasName, "entity_folder_id"),
                                            string.Format("{0}.{1}", alias, "folder_id"), QueryMatchType.Equals)
                            {
                                FieldConverter = new KeyFieldConverter()
                            };
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, new CompositeSelectStatement.TableDefinition("entity_folder", alias), new AndWhereSet(new WhereCondition[] {matchFolderOfFolder})));
            var folderFields = statement.GetTableDefinition(alias).Fields;
            DataMemberAccessor[] allFolderFields = DataUtilities.GetDataMemberAccessorsForClass(typeof(Folder), true, false, false);
            foreach (DataMemberAccessor field in allFolderFields)
            {
                ORMFieldAttribute ormField = ORMFieldAttribute.Of(field);
                if (ormField != null)
                {
                    // Uses the same "in_" aliases as ContainingFolderDataSource, so both sources
                    // expose identically named report fields; only the last argument differs (true
                    // here).
                    folderFields.Add(new CompositeSelectStatement.FieldDefinition(ormField.GetFieldName(field), "in_" + ormField.GetFieldName(field), true));
                }
            }
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            if (jSelect.PrimaryTable == null) return false;
            bool selectHasFolderID = false;
            foreach (var field in jSelect.AllFields)
            {
                if (field.FieldName.ToLower() == "entity_folder_id") selectHasFolderID = true;
            }
            bool reportHasFilter = Report != null && Report.Filters.Count(f => f.Name == Name) > 0;

            // The mirror of the other source's test: this requires entity_folder as the primary
            // table. For any one select, at most one of the two join sources applies.
            return !reportHasFilter && selectHasFolderID && jSelect.PrimaryTable.TableName == "entity_folder";
        }

        public override bool Equals(object b)
        {
            var other = b as ContainingFolderForFolderDataSource;
            return other != null && object.Equals(Name, other.Name);
        }
    }

    /// <summary>
    /// Supplies folder objects directly instead of building SQL, listing the folders the current
    /// user marked as favorites.
    /// </summary>
    [AutoRegisterReportElement("Favorite Folders", new[] { "Common" })]
    public class FavoriteFolderDataSource : ObjectCustomDataSource<Folder>
    {
        public FavoriteFolderDataSource()
        {
        }

        // Loads the Folder records named by the current user's folder favorites. Administrators
        // receive every fetched folder. All other users receive only the folders for which they
        // hold ViewFolder permission.
        public override object[] GetObjectsForReport()
        {
            // Keeps only the referenced ids; the folders themselves are loaded in one Fetch
            // afterwards.
            var favs = FavoritesManager.GetFavoritesForCurrentUser(FavoriteReferenceType.Folder, null).Select(f => f.ReferenceId).ToArray();
            ORM<Folder> orm = new ORM<Folder>();
            string currentAccount = UserContextHolder.GetCurrent().GetAccount().AccountID;
            var folders = orm.Fetch(favs, false, false);
            if (!AccountService.IsAdmin(currentAccount))
            {
                var per = FolderPermission.ViewFolder;
                // Permission is checked one folder at a time, so the cost grows with the number of
                // favorites.
                return folders.Where(f => FolderPermissionHelper.VerifyAccountPermission(f.FolderID, UserContextHolder.GetCurrent().GetAccount(), per, false)).ToArray();
            }

            return folders;
        }

        public override bool FlattenRelatedObjects
        {
            get { return false; }
        }

    }

    /// <summary>
    /// The SQL form of the favorites list: it restricts a folder select to the folders the current
    /// account has favorited, with view rights checked inside the query for non-administrators.
    /// </summary>
    [Writable]
    public class FavoriteFoldersFilter : BaseORMReportFilter<Folder>
    {
        private const string FAVORITE_TABLE = "favorite";
        private const string FOLDER_ID = "folder_id";

        /// <summary>
        /// Joins the favorite table on reference_id, optionally joins the permission view, and
        /// finally limits favorites to the current account.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            // TableName is the folder table's name in the statement, supplied by the base filter.
            string tableField = string.Format("{0}.{1}", TableName, FOLDER_ID);
            string favTableField = string.Format("{0}.{1}", FAVORITE_TABLE, "reference_id");
            string currentAccount = UserContextHolder.GetCurrent().GetAccount().AccountID;
            WhereCondition matchFolderId = new FieldToFieldWhereCondition(tableField, favTableField, QueryMatchType.Equals);
            // The favorite table is added without an alias, so its columns are addressed as
            // "favorite.column".
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, new CompositeSelectStatement.TableDefinition(FAVORITE_TABLE), new AndWhereSet(new WhereCondition[]{matchFolderId})));
            // Administrators skip the permission join and see every favorited folder.
            if (!AccountService.IsAdmin(currentAccount))
            {
                // Rights are matched through the folder's security_folder_id rather than its own
                // folder_id, and only view-permission rows for the current account with can_view
                // true pass.
                statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, new CompositeSelectStatement.TableDefinition("vwGetFolderPerms")
                {
                    AllFields = false
                }, new AndWhereSet(new WhereCondition[] { new FieldWhereCondition(string.Format("{0}.{1}", TableName, "security_folder_id"), QueryMatchType.EqualsField, "vwGetFolderPerms.folder_id"),
                   new FieldWhereCondition("vwGetFolderPerms.account_id", QueryMatchType.Equals, currentAccount){ FieldConverter = new KeyFieldConverter()},
            new FieldWhereCondition("vwGetFolderPerms.can_view", QueryMatchType.Equals, true)})));
            }

            string userId = string.Format("{0}.{1}", FAVORITE_TABLE, "user_id");
            // Without this condition, favorites of every user would match, and a folder favorited
            // by several users would appear once for each of them.
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(userId, QueryMatchType.Equals, currentAccount){ FieldConverter = new KeyFieldConverter()});
        }
    }

    /// <summary>
    /// Apply a filter for a specific type of folder
    /// </summary>
    public class FolderContainsType : BaseORMReportFilter<Folder>
    {
        /// <summary>
        /// Maps each subtype's simple name to its Type; the map is filled once by the constructor
        /// and read by Apply.
        /// </summary>
        Dictionary<string, Type> mapTypes;
        readonly Log log = new Log("Reports");

        /// <summary>
        /// Starts empty, so Apply does nothing until types are chosen.
        /// </summary>
        string[] typeNames = new string[0];
        public FolderContainsType()
        {
            mapTypes = new Dictionary<string, Type>();
            Type[] types = TypeUtilities.FindAllPublicTypes(typeof(AbstractFolderEntity), true);
            foreach (var type in types)
            {
                // When two types share a simple name, the first one found is kept and later ones
                // are ignored, which avoids the exception Dictionary.Add throws on a duplicate
                // key.
                if(!mapTypes.ContainsKey(type.Name))
                    mapTypes.Add(type.Name, type);
            }
            
        }

        /// <summary>
        /// Collects the entity_folder_id values found in each chosen type's table into a single
        /// folder_id IN list. For example, types whose tables hold folder ids {1,2} and {2,3} give
        /// the list 1,2,2,3; values are not deduplicated across types.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            // An empty or null selection means no restriction at all.
            if (TypeNames == null || TypeNames.Length == 0) return;

            string tableField = string.Format("{0}.{1}", TableName, "folder_id");
            FieldInListCondition typesCondition = new FieldInListCondition(tableField);
            foreach (var tName in TypeNames)
            {
                Type t;
                // Names that match no known type are skipped silently.
                if (mapTypes.TryGetValue(tName, out t))
                {
                    string tTable = ORMEntityAttribute.Of(t).GetTableName(t);
                    string[] folderIdsOfType = GetEntityFolderId(tTable);
                    if(folderIdsOfType.Length > 0) typesCondition.Values.AddRange(folderIdsOfType);
                }
            }
            // A single null replaces an empty list, so the condition is still added. In SQL, an IN
            // list holding only NULL matches no row, so the report comes back empty rather than
            // unfiltered.
            if (typesCondition.Values.Count == 0) typesCondition.Values.Add(null);
            statement.WhereConditions.WhereConditions.Add(typesCondition);
        }

        /// <summary>
        /// Given a table name that is one of the sub-types of AbstractFolderEntity, get all the entity_folder_id values.
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        string[] GetEntityFolderId(string tableName)
        {
            // Returns the distinct entity_folder_id values of the given table as strings; this
            // runs a query each time Apply runs.
            return FilterHelper.FetchDistinctValuesFromTable<string>(tableName, "entity_folder_id");
        }

        [PropertyClassification(new[] { "Settings" }, "Type", 0)]
        [WritableValue]
        [TorveNor.Design.Properties.Attributes.SelectFolderTypesEditor]
        public string[] TypeNames
        {
            get
            {
                return typeNames;
            }
            set
            {
                // Array Equals compares references, so assigning a new array with the same
                // contents still raises the change notification.
                if (!typeNames.Equals((object) value))
                {
                    typeNames = value;
                    OnPropertyChanged("TypeNames");
                }
            }
        }
    }

    /// <summary>
    /// A plain ORM report source over Folder, with ExposeActions switched on.
    /// </summary>
    [Writable]
    public class FolderDataSource : BaseORMReportSource<Folder>
    {
        public FolderDataSource()
        {
            ExposeActions = true;
        }
    }

    /// <summary>
    /// When enabled, keeps only folders with an assignment that reaches the current account.
    /// </summary>
    [Writable]
    public class HaveAssignments : BaseORMReportFilter<Folder>
    {
        /// <summary>
        /// False by default, so Apply adds nothing until the setting is turned on.
        /// </summary>
        private bool showHaveAssignments = false;

        public HaveAssignments()
        {
        }

        [PropertyClassification(new string[] { "Settings" }, "Show folders that have assignments", 1)]
        [WritableValue]
        public bool ShowHaveAssignments
        {
            get
            {
                return showHaveAssignments;
            }
            set
            {
                if (showHaveAssignments != value)
                {
                    showHaveAssignments = value;
                    OnPropertyChanged("ShowHaveAssignments");
                }
            }
        }

        /// <summary>
        /// The first join links assignments to the folder table, which must appear in the statement
        /// under the literal name entity_folder. The second join keeps only assignments whose xref
        /// subquery row belongs to the current account. A folder joined to several matching
        /// assignment rows yields one row for each.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            if (ShowHaveAssignments)
            {
                //inner join between folders and entity assignments
                statement.JoinList.Add(
                    new CompositeSelectStatement.JoinDefinition(
                        CompositeSelectStatement.JoinType.InnerJoin,
                        new CompositeSelectStatement.TableDefinition("entity_assignment"),
                        new AndWhereSet(
                            new WhereCondition[] {
                                new FieldToFieldWhereCondition("entity_assignment.entity_folder_id", "entity_folder.folder_id", QueryMatchType.Equals){ FieldConverter = new KeyFieldConverter()}
                            }
                        )
                    )
                );

                //inner join between the assignments and the account (subquery that takes roles into account)
                statement.JoinList.Add(
                    new CompositeSelectStatement.JoinDefinition(
                        CompositeSelectStatement.JoinType.InnerJoin,
                        new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(), "account_assignment_xref") { IsSubQuery = true },
                        new AndWhereSet(
                            new WhereCondition[] {
                                new FieldToFieldWhereCondition("entity_assignment.assignment_id", "account_assignment_xref.assignment_id", QueryMatchType.Equals){ FieldConverter = new KeyFieldConverter()},
                                new FieldWhereCondition("account_assignment_xref.account_id", QueryMatchType.Equals, UserContextHolder.GetCurrent().GetAccount().AccountID){ FieldConverter = new KeyFieldConverter()}
                            }
                        )
                    )
                );
            }
        }
    }

    /// <summary>
    /// When enabled, keeps only folders that have at least one comment.
    /// </summary>
    [Writable]
    public class HaveComments : BaseORMReportFilter<Folder>
    {
        /// <summary>
        /// The column in the comment table that holds the folder's id.
        /// </summary>
        private const string XREF_FIELD = "entity_folder_id";
        private bool showHaveComments = false;

        public HaveComments()
        {
        }

        [PropertyClassification(new string[] { "Settings" }, "Show folders that have comments", 1)]
        [WritableValue]
        public bool ShowHaveComments
        {
            get
            {
                return showHaveComments;
            }
            set
            {
                if (showHaveComments != value)
                {
                    showHaveComments = value;
                    OnPropertyChanged("ShowHaveComments");
                }
            }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            if (ShowHaveComments)
            {
                // The comment table and the folder key names are read from the ORM attributes,
                // unlike the literal names used by the assignment filters.
                var commentTable = ORMEntityAttribute.Of(typeof(Comment)).GetTableName(typeof(Comment));
                var folderIdField = ORMEntityAttribute.Of(typeof(Folder)).GetKeyName(typeof(Folder));
                // inner join between the folder table and the comments table
                string tableField = string.Format("{0}.{1}", TableName, folderIdField);
                string xrefField = string.Format("{0}.{1}", commentTable, XREF_FIELD);

                WhereCondition matchFolderId = new FieldToFieldWhereCondition(tableField, xrefField, QueryMatchType.Equals){ FieldConverter = new KeyFieldConverter()};
                // Distinct is needed because the join would otherwise repeat a folder once for
                // each of its comments.
                statement.Distinct = true;
                statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, new CompositeSelectStatement.TableDefinition(commentTable), new AndWhereSet(new WhereCondition[] { matchFolderId })));
            }
        }
    }

    /// <summary>
    /// Always applies, with no switch: keeps folders whose current assignments (is_current true)
    /// reach the current account.
    /// </summary>
    [Writable]
    public class HaveCurrentAssignments : BaseORMReportFilter<Folder>
    {
        public HaveCurrentAssignments()
        {
        }

        /// <summary>
        /// Performs the same two joins as HaveAssignments, plus the is_current condition, and
        /// likewise expects the folder table to be named entity_folder.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            //inner join between folders and entity assignments
            statement.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.InnerJoin,
                    new CompositeSelectStatement.TableDefinition("entity_assignment"),
                    new AndWhereSet(
                        new WhereCondition[] {
                            new FieldToFieldWhereCondition("entity_assignment.entity_folder_id", "entity_folder.folder_id", QueryMatchType.Equals){ FieldConverter = new KeyFieldConverter()},
                            new FieldWhereCondition("entity_assignment.is_current", QueryMatchType.Equals, true)
                        }
                    )
                )
            );

            //inner join between the assignments and the account (subquery that takes roles into account)
            statement.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.InnerJoin,
                    new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(), "account_assignment_xref") { IsSubQuery = true },
                    new AndWhereSet(
                        new WhereCondition[] {
                            new FieldToFieldWhereCondition("entity_assignment.assignment_id", "account_assignment_xref.assignment_id", QueryMatchType.Equals){ FieldConverter = new KeyFieldConverter()},
                            new FieldWhereCondition("account_assignment_xref.account_id", QueryMatchType.Equals, UserContextHolder.GetCurrent().GetAccount().AccountID){ FieldConverter = new KeyFieldConverter()}
                        }
                    )
                )
            );
        }
    }

    /// <summary>
    /// Keeps only folders in which the current account is listed as a task contact.
    /// </summary>
    [Writable]
    public class HaveMyTaskContact : BaseORMReportFilter<Folder>
    {
        public HaveMyTaskContact()
        {
        }

        /// <summary>
        /// A single inner join on task_contact, matching both the folder id and the current account
        /// id, with both compared as keys; a folder appears once for each matching contact row.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            const string contactTable = "task_contact";
            
            statement.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.InnerJoin,
                    new CompositeSelectStatement.TableDefinition(contactTable),
                    new AndWhereSet(
                        new WhereCondition[] {
                            new FieldToFieldWhereCondition("entity_folder.folder_id", $"{contactTable}.entity_folder_id", QueryMatchType.Equals){ FieldConverter = new KeyFieldConverter()},
                            new FieldWhereCondition($"{contactTable}.account_id", QueryMatchType.Equals, UserContextHolder.GetCurrent().GetAccount().AccountID){ FieldConverter = new KeyFieldConverter()}
                        }
                    )
                )
            );

          }
    }
}
