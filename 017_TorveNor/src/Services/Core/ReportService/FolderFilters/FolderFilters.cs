/*
 * Builds folder reports by extending a composite select statement with joins, computed columns and
 * where conditions. Each class overrides Apply to change the statement it is given. Where a class
 * also overrides ReportFields, that list must use the same column aliases that Apply adds, so the
 * two have to be changed together. AssignmentRolesForFolders adds role columns computed by
 * schema-qualified database functions. The two containing-folder sources join entity_folder under
 * a safe alias and use FilterApplies to decide which one fits a statement. The remaining classes
 * narrow folders to the current user's favorites, to folders holding given entity types, or to
 * folders with assignments for the current account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;


namespace TorveNor.Services.Core.ReportService.FolderFilters {
    /// <summary>
    /// Inner-joins each folder row to every role whose entity_folder_id matches it, and then to
    /// that role's type. A folder therefore gives one row per role, and folders with no role drop
    /// out of the result.
    /// </summary>
    [Writable]
    public class AssignmentRolesForFolders : BaseORMReportSource<Folder> {

        #region Variables

        //Table Names
        string folderTableName = ORMEntityAttribute.Of(typeof(Folder)).GetTableName(typeof(Folder));
        /// <summary>
        /// Table names come from the ORM entity attributes, so the joins and expressions use the
        /// same names as the ORM mapping.
        /// </summary>
        string roleTableName = ORMEntityAttribute.Of(typeof(AssignmentRole)).GetTableName(typeof(AssignmentRole));
        string roleTypeTableName = ORMEntityAttribute.Of(typeof(AssignmentRoleType)).GetTableName(typeof(AssignmentRoleType));

        //Field Names
        string folderIdField = "folder_id";
        string entityFolderIdField = "entity_folder_id";
        /// <summary>
        /// Used as the role key column, both in the assignment-listing expression and in the
        /// IsAssignedRoleDefault call.
        /// </summary>
        string assignedRoleIdField = "assignment_role_id";

        //Procedures
        const string PROC_GET_ALL_ASSIGNEMENTS = "GetAllRoleAssignmentsForFolder";
        /// <summary>
        /// Names of database routines, called as schema.name(...) inside select expressions.
        /// </summary>
        const string IS_ASSIGNED_DEFAULT = "IsAssignedRoleDefault";

        //ORMs
        ORM<AssignmentRole> roleORM;
        /// <summary>
        /// Created lazily by CheckRoleType the first time Apply runs.
        /// </summary>
        ORM<AssignmentRoleType> roleTypeORM;
        #endregion
        /// <summary>
        /// Creates each ORM only while it is still null, so repeated Apply calls reuse the same
        /// instances.
        /// </summary>
        void CheckRoleType() {
            if(roleORM == null) {
                roleORM = new ORM<AssignmentRole>();
            }
            if(roleTypeORM == null) {
                roleTypeORM = new ORM<AssignmentRoleType>();
            }
        }

        /// <summary>
        /// The base class is applied first. If it leaves no primary table, nothing is joined. The
        /// role join must be added before the role type join, because the type join's condition
        /// refers to the role table.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement) {
            base.Apply(statement);
            if(statement.PrimaryTable == null) {
                return;
            }

            CheckRoleType();

            // Create a condition to used to check where the folder_id is the same as the entity_folder_id.
            var roleCondition = new FieldToFieldWhereCondition(
                Driver.Driver.GetSafeFieldName(folderTableName, folderIdField, false, false),
                Driver.Driver.GetSafeFieldName(roleTableName, entityFolderIdField, false, false),
                QueryMatchType.Equals
                ) {
                FieldConverter = new KeyFieldConverter()
            };

            //Join the role table together by the correct table names.
            statement.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.InnerJoin,
                    new CompositeSelectStatement.TableDefinition(roleTableName),
                    new AndWhereSet(roleCondition)
                    )
                );

            // Matches the role's role_type_id to the key of the role type table.
            var roleTypeCondition = new FieldToFieldWhereCondition(
                Driver.Driver.GetSafeFieldName(roleTableName, "role_type_id", false, false),
                Driver.Driver.GetSafeFieldName(roleTypeTableName, "assignment_role_type_id", false, false),
                QueryMatchType.Equals
                ) {
                FieldConverter = new KeyFieldConverter()
            };

            //Join the role type table together by the correct table names.
            statement.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.InnerJoin,
                    new CompositeSelectStatement.TableDefinition(roleTypeTableName),
                    new AndWhereSet(roleTypeCondition)
                    )
                );

            //Adding in the proper fields to be passed in and added to the statement
            var fields = statement.GetTableDefinition(roleTypeTableName).Fields;
            // The new fields hang off the role type table definition. Their aliases
            // (role_entity_name and the three role_ expressions) are the column names that
            // ReportFields advertises.
            fields.Add(new CompositeSelectStatement.FieldDefinition("entity_name", "role_entity_name", false));

            // Using Stored Procedures to Calculate all the Assignments.
            fields.Add(new CompositeSelectStatement.FieldDefinition("role_NativeAssignments", "role_NativeAssignments", false) {
                IsExpression = true,
                ExpressionValue = GetExpressionValue(false)
            }); 
            
            // Uses the same function as role_NativeAssignments, but with flag 1 instead of 0; see
            // GetExpressionValue.
            fields.Add(new CompositeSelectStatement.FieldDefinition("role_AllAssignments", "role_AllAssignments", false) {
                IsExpression = true,
                ExpressionValue = GetExpressionValue(true)
            });


            // Calls IsAssignedRoleDefault with the role's assignment_role_id. ReportFields builds
            // an identical string, so the two must stay in step.
            fields.Add(new CompositeSelectStatement.FieldDefinition("role_IsAssignedDefault", "role_IsAssignedDefault", false) {
                IsExpression = true,
                ExpressionValue = string.Format("{0}.{1}({2})", CurrentSchemaName, IS_ASSIGNED_DEFAULT, Driver.Driver.GetSafeFieldName(roleTableName, assignedRoleIdField, false, false))
            });

        }
        /// <summary>
        /// Hides the report field from being seen.
        /// </summary>
        [TorveNor.Design.Properties.PropertyHidden]
        public override ReportFieldData[] ReportFields {
            // Starts from the base class fields and appends the four role columns that Apply
            // selects, each carrying the same expression text.
            get {
                List<ReportFieldData> retVal = new List<ReportFieldData>(base.ReportFields);
                DataMemberAccessor[] dataMemberAccessorsForClass = DataUtilities.GetDataMemberAccessorsForClass(typeof(AssignmentRoleType), true, false, false);
                retVal.Add(new ReportFieldData(roleTypeTableName, "role_entity_name", "Role Name", typeof(string)));

                // Function results are typed as strings and read through the BigVarchar converter.
                // The label is "Role " followed by the split member name.
                retVal.Add(new ReportFieldData(roleTypeTableName, "role_NativeAssignments", "Role " + StringUtils.SplitCamelCaseString("NativeAssignments"), typeof(string)) {
                    TypeOfFieldConverter = typeof(BigVarchar),
                    IsExpression = true,
                    ExpressionValue = GetExpressionValue(false)
                });

                retVal.Add(new ReportFieldData(roleTypeTableName, "role_AllAssignments", "Role " + StringUtils.SplitCamelCaseString("AllAssignments"), typeof(string)) {
                    TypeOfFieldConverter = typeof(BigVarchar),
                    IsExpression = true,
                    ExpressionValue = GetExpressionValue(true)
                });

                // Declared as bool, unlike the two assignment lists, which are strings.
                retVal.Add(new ReportFieldData(roleTypeTableName, "role_IsAssignedDefault", "Role " + StringUtils.SplitCamelCaseString("IsAssignedDefault"), typeof(bool)) {
                    IsExpression = true,
                    ExpressionValue = string.Format("{0}.{1}({2})", CurrentSchemaName, IS_ASSIGNED_DEFAULT, Driver.Driver.GetSafeFieldName(roleTableName, assignedRoleIdField, false, false))
                });

                return retVal.ToArray();
            }
        }

        /// <summary>
        /// Builds "schema.GetAllRoleAssignmentsForFolder(folderCol,roleCol,flag)". The flag is
        /// written as the literal 0 or 1. For example, with schema s and true, this gives
        /// s.GetAllRoleAssignmentsForFolder(&lt;folder_id column&gt;,&lt;assignment_role_id
        /// column&gt;,1).
        /// </summary>
        private string GetExpressionValue(bool ShowDefaultAssigned) {
            var folderId = Driver.Driver.GetSafeFieldName(folderTableName, folderIdField, false, false);
            // Despite its name, this holds the role table's assignment_role_id column, not a
            // folder column.
            var parentFolderId = Driver.Driver.GetSafeFieldName(roleTableName, assignedRoleIdField, false, false);

            if (!ShowDefaultAssigned) { // Needed since 0 is a valid option, it cannot use a standard optional
                return string.Format("{0}.{1}({2},{3},0)", CurrentSchemaName, PROC_GET_ALL_ASSIGNEMENTS, folderId, parentFolderId);
            } else {
                return string.Format("{0}.{1}({2},{3},1)", CurrentSchemaName, PROC_GET_ALL_ASSIGNEMENTS, folderId, parentFolderId); 
            }
        }

        private string currentSchemaName;

        /// <summary>
        /// Asks the report's database driver for the current schema on first use and caches the
        /// answer. While Report is null, it returns null and tries again on the next access.
        /// </summary>
        private string CurrentSchemaName {
            get {
                if(string.IsNullOrEmpty(currentSchemaName) && Report != null) {
                    currentSchemaName = Report.DatabaseDriver.Driver.GetCurrentSchema(Report.DatabaseDriver.ConnectionString);
                }
                return currentSchemaName;
            }
        }

    }

    /// <summary>
    /// Registered in the "In Folders" group. It joins the entity_folder row that contains the
    /// primary row's entity and exposes its columns with an "in_" prefix.
    /// </summary>
    [Writable]
    [AutoRegisterReportElement("Join Containing Folder", new string[] { "In Folders" })]
    public class ContainingFolderDataSource : ReportFilterSourceBase {

        public ContainingFolderDataSource() {
            // FilterApplies uses this Name to see whether the report already has this source, and
            // Equals compares it.
            this.Name = "Join Containing Folder";
        }

        // Adds one field per Folder data member that carries an ORM field attribute. The column is
        // "in_" plus the mapped field name, the label is "In " plus the split member name, and the
        // converter type comes from the attribute.
        public override ReportFieldData[] ReportFields {
            get {
                List<ReportFieldData> retVal = new List<ReportFieldData>();

                foreach(DataMemberAccessor dma in DataUtilities.GetDataMemberAccessorsForClass(typeof(Folder), true, false, false)) {
                    ORMFieldAttribute @field = ORMFieldAttribute.Of(dma);
                    if(@field != null) {
                        retVal.Add(new ReportFieldData("entity_folder", "in_" + @field.GetFieldName(dma), "In " + StringUtils.SplitCamelCaseString(dma.Name), dma.DataType) {
                            TypeOfFieldConverter = @field.GetConverter(dma).GetType()
                        });
                    }
                }

                return retVal.ToArray();
            }
        }

        public override void Apply(CompositeSelectStatement statement) {
            if(statement.PrimaryTable == null) {
                return;
            }            

            // Asks the statement for a safe alias, so this join does not clash with another use of
            // entity_folder in the same statement.
            string aliasName = statement.GetSafeTableAlias("entity_folder");

            // Joins the primary table's entity_folder_id to the aliased folder's folder_id,
            // comparing them as keys.
            WhereCondition condition = new FieldToFieldWhereCondition(
                string.Format("{0}.{1}", statement.PrimaryTable.AliasName, "entity_folder_id"),
                string.Format("{0}.{1}", aliasName, "folder_id"),
                QueryMatchType.Equals) {
                    FieldConverter = new KeyFieldConverter()
            };

            statement.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.InnerJoin, 
                    new CompositeSelectStatement.TableDefinition("entity_folder", aliasName), 
                    new AndWhereSet(condition)));

            //Adding in the proper fields to be passed in and added to the statement
            var fields = statement.GetTableDefinition(aliasName).Fields;
            // Walks the same members as ReportFields, so every advertised in_ column is actually
            // selected. The third argument is false here, while the parent-folder source passes
            // true.
            foreach(DataMemberAccessor dma in DataUtilities.GetDataMemberAccessorsForClass(typeof(Folder), true, false, false)) {
                ORMFieldAttribute field = ORMFieldAttribute.Of(dma);
                if(field != null) {
                    fields.Add(new CompositeSelectStatement.FieldDefinition(field.GetFieldName(dma), "in_" + field.GetFieldName(dma), false));
                }
            }
        }

        // Returns true only if four things hold: there is a primary table, some field is named
        // entity_folder_id (case-insensitive), the report (when set) has no filter with this Name,
        // and the primary table is not entity_folder. Folder-based reports use the parent-folder
        // source instead.
        public override bool FilterApplies(TorveNor.Data.ORMapper.CompositeSelectStatement jSelect) {
            if(jSelect.PrimaryTable == null) {
                return false;
            }

            bool matches = false;

            foreach(CompositeSelectStatement.FieldDefinition field in jSelect.AllFields) {
                if(field.FieldName.ToLower() == "entity_folder_id") {
                    matches = true;
                }
            }

            return ((Report == null || Report.Filters.Count(f => f.Name == this.Name) <= 0) && matches && jSelect.PrimaryTable.TableName != "entity_folder");
        }

        // Any two instances with the same Name count as equal, whatever else differs.
        public override bool Equals(object b) {
            ContainingFolderDataSource _b = b as ContainingFolderDataSource;
            if(_b == null) {
                return false;
            }

            return object.Equals(this.Name, _b.Name);
        }
    }

    /// <summary>
    /// The folder-report counterpart. It joins a folder row to the folder named by its own
    /// entity_folder_id.
    /// </summary>
    [Writable]
    [AutoRegisterReportElement("Join Parent Folder", new string[] { "In Folders" })]
    public class ContainingFolderForFolderDataSource : ReportFilterSourceBase {

        public ContainingFolderForFolderDataSource() {
            this.Name = "Join Parent Folder";
        }

        public override ReportFieldData[] ReportFields {
            get {
                List<ReportFieldData> retVal = new List<ReportFieldData>();

                foreach(DataMemberAccessor dma in DataUtilities.GetDataMemberAccessorsForClass(typeof(Folder), true, false, false)) {
                    ORMFieldAttribute @field = ORMFieldAttribute.Of(dma);
                    if(@field != null) {
                        retVal.Add(new ReportFieldData("entity_folder", "in_" + @field.GetFieldName(dma), "In " + StringUtils.SplitCamelCaseString(dma.Name), dma.DataType) {
                            TypeOfFieldConverter = @field.GetConverter(dma).GetType()
                        });
                    }
                }

                return retVal.ToArray();
            }
        }

        public override void Apply(CompositeSelectStatement statement) {
            if(statement.PrimaryTable == null) {
                return;
            }

            // Gets a distinct alias so that the self-join to entity_folder does not reuse the
            // primary table's name.
            var aliasName = statement.GetSafeTableAlias("parent_folder");

            WhereCondition condition = new FieldToFieldWhereCondition(
                $"{statement.PrimaryTable.AliasName}.entity_folder_id",
                $"{aliasName}.folder_id",
                QueryMatchType.Equals) {
                FieldConverter = new KeyFieldConverter()
            };

            statement.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.InnerJoin, 
                    new CompositeSelectStatement.TableDefinition("entity_folder", aliasName), 
                    new AndWhereSet(condition)));

            //Adding in the proper fields to be passed in and added to the statement
            var fields = statement.GetTableDefinition(aliasName).Fields;
            foreach(DataMemberAccessor dma in DataUtilities.GetDataMemberAccessorsForClass(typeof(Folder), true, false, false)) {
                ORMFieldAttribute field = ORMFieldAttribute.Of(dma);
                if(field != null) {
                    // Uses the same in_ aliases as the containing-folder source, but passes true
                    // as the third argument.
                    fields.Add(new CompositeSelectStatement.FieldDefinition(field.GetFieldName(dma), "in_" + field.GetFieldName(dma), true));
                }
            }
        }

        // Same checks as the containing-folder source, except that the primary table must be
        // entity_folder. Because of that, the two sources never both apply to one statement.
        public override bool FilterApplies(TorveNor.Data.ORMapper.CompositeSelectStatement jSelect) {
            if(jSelect.PrimaryTable == null) {
                return false;
            }

            bool matches = false;

            foreach(CompositeSelectStatement.FieldDefinition field in jSelect.AllFields) {
                if(field.FieldName.ToLower() == "entity_folder_id") {
                    matches = true;
                }
            }

            return ((Report == null || Report.Filters.Count(f => f.Name == this.Name) <= 0) && matches && jSelect.PrimaryTable.TableName == "entity_folder");
        }

        public override bool Equals(object b) {
            ContainingFolderForFolderDataSource _b = b as ContainingFolderForFolderDataSource;
            if(_b == null) {
                return false;
            }

            return object.Equals(this.Name, _b.Name);
        }
    }

    /// <summary>
    /// Returns Folder objects loaded in code instead of building SQL for them.
    /// </summary>
    [AutoRegisterReportElement("Favorite Folders", new string[] { "Common" })]
    public class FavoriteFolderDataSource : ObjectCustomDataSource<Folder> {

        public FavoriteFolderDataSource() {

        }

        // Reads the current user's folder favorites, loads those folders by id, and returns them
        // all to admins. Other accounts only get folders for which a per-folder CanView check
        // passes.
        public override object[] GetObjectsForReport() {
            string[] folderIds = FavoritesManager
                .GetFavoritesForCurrentUser(FavoriteReferenceType.Folder)
                .Select(f => f.ReferenceId)
                .ToArray();
            var folderORM = new ORM<Folder>();
            var accountId = UserContextHolder.GetCurrent().GetAccount().AccountID;
            var folders = folderORM.Fetch(folderIds);

            if (!AccountService.IsAdmin(accountId)) {
                var per = FolderPermission.CanView;
                // The current account is looked up again for each folder inside the predicate.
                return folders
                    .Where(f => FolderPermissionHelper.VerifyAccountPermission(f.FolderID, UserContextHolder.GetCurrent().GetAccount(), per, false))
                    .ToArray();
            } else {
                return folders;
            }
        }
        public override bool FlattenRelatedObjects {
            get {
                return false;
            }
        }
    }

    /// <summary>
    /// The SQL counterpart of the favorites source. It inner-joins favorite on folder_id =
    /// reference_id and keeps only rows whose favorite.user_id is the current account.
    /// </summary>
    [Writable]
    public class FavoriteFoldersFilter : BaseORMReportFilter<Folder> {
        const string FAVORITE_TABLE = "favorite";
        const string FOLDER_ID = "folder_id";

        public override void Apply(CompositeSelectStatement statement) {
            // Uses the base TableName, so the join follows whatever name the folder table has in
            // the statement.
            string joinOnFieldName = String.Format("{0}.{1}", TableName, FOLDER_ID);
            string idMatchFieldName = String.Format("{0}.{1}", FAVORITE_TABLE, "reference_id");
            string accountId = UserContextHolder.GetCurrent().GetAccount().AccountID;

            WhereCondition joinCondition = new FieldToFieldWhereCondition(
                joinOnFieldName,
                idMatchFieldName,
                QueryMatchType.Equals
            );

            CompositeSelectStatement.TableDefinition table = new CompositeSelectStatement.TableDefinition(
                FAVORITE_TABLE
            );

            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
                CompositeSelectStatement.JoinType.InnerJoin,
                table,
                new AndWhereSet(joinCondition)
            ));

            // For non-admins, inner-joins the folder permission view on security_folder_id, the
            // current account and can_view = true. Folders the account cannot view drop out.
            if(!AccountService.IsAdmin(accountId)) {
                CompositeSelectStatement.TableDefinition permsTable = new CompositeSelectStatement.TableDefinition(
                    "vwGetFolderPerms"
                ) {
                    AllFields = false
                };

                statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.InnerJoin,
                    permsTable,
                    new AndWhereSet(
                        new FieldWhereCondition(
                            $"{TableName}.security_folder_id",
                            QueryMatchType.EqualsToOtherField,
                            "vwGetFolderPerms.folder_id"
                        ),
                        new FieldWhereCondition(
                            "vwGetFolderPerms.account_id",
                            QueryMatchType.Equals,
                            accountId
                        ) {
                            FieldConverter = new KeyFieldConverter()
                        },
                        new FieldWhereCondition(
                            "vwGetFolderPerms.can_view",
                            QueryMatchType.Equals,
                            true
                        )
                    )
                ));
            }

            // The join matches on reference_id alone. Without this condition, every user's
            // favorite of a folder would join, and the folder would repeat once per such favorite.
            string userIdFieldName = String.Format("{0}.{1}", FAVORITE_TABLE, "user_id");

            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(userIdFieldName, QueryMatchType.Equals, accountId) {
                FieldConverter = new KeyFieldConverter()
            });
        }
    }

    /// <summary>
    /// Restricts folders to those that hold at least one entity of the selected types.
    /// </summary>
    public class FolderContainsType : BaseORMReportFilter<Folder> {
        Dictionary<string, Type> mapTypes;
        Log log = new Log("Reports");

        /// <summary>
        /// Maps each public AbstractFolderEntity subtype by its short name. When two types share a
        /// name, the first one found wins and later ones are ignored.
        /// </summary>
        public FolderContainsType() {
            mapTypes = new Dictionary<string, Type>();
            foreach(Type t in TypeUtilities.FindAllPublicTypes(typeof(AbstractFolderEntity), true)) {
                if(!mapTypes.ContainsKey(t.Name)) {
                    mapTypes.Add(t.Name, t);
                }
            }
        }

        /// <summary>
        /// Defaults to an empty array, so Apply does nothing until types are chosen. Equals on
        /// arrays compares references, so setting a new array with the same contents still raises
        /// the change notification.
        /// </summary>
        string[] typeNames = new string[0];
        [PropertyClassification(new string[] { "Settings" }, "Type", 0)]
        [SelectFolderTypesEditor]
        [WritableValue]
        public string[] TypeNames {
            get { return typeNames; }
            set {
                if(typeNames.Equals(value) == false) {
                    typeNames = value;
                    OnPropertyChanged("TypeNames");
                }
            }
        }

        /// <summary>
        /// A null or empty list adds no restriction. Names missing from the map are skipped. Each
        /// chosen type's table is queried for its distinct entity_folder_id values, and all of them
        /// feed one IN list on folder_id. For example, {A,B} and {B,C} give A,B,B,C; duplicates do
        /// no harm in an IN list.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement) {
            if(this.TypeNames == null || this.TypeNames.Length == 0) {
                return;
            }

            FieldInListCondition condition = new FieldInListCondition(string.Format("{0}.{1}", TableName, "folder_id"));

            foreach(string name in this.TypeNames) {
                Type t;
                if(!mapTypes.TryGetValue(name, out t)) {
                    continue;
                }

                string tableName = ORMEntityAttribute.Of(t).GetTableName(t);
                var rows = GetEntityFolderId(tableName);
                if(rows.Length > 0) {
                    condition.Values.AddRange(rows);
                }
            }

            // In SQL, IN (NULL) matches no row. This also covers the case where every chosen name
            // was unknown.
            if (condition.Values.Count == 0) {
                // if there aren't any entities at all of this type, create no rows
                condition.Values.Add(null);
            } 

            statement.WhereConditions.WhereConditions.Add(condition);
        }

        /// <summary>
        /// Queries the database while Apply runs, so the list reflects the data at the time the
        /// report is built.
        /// </summary>
        private string[] GetEntityFolderId(string tableName) {
            return FilterHelper.FetchDistinctValuesFromTable<string>(tableName, "entity_folder_id");
        }
    }

    /// <summary>
    /// A plain folder source with ExposeActions turned on.
    /// </summary>
    [Writable]
    public class FolderDataSource : BaseORMReportSource<Folder> {

        public FolderDataSource() {
            this.ExposeActions = true;
        }
    }

    [Writable]
    public class HaveAssignments : BaseORMReportFilter<Folder> {


        bool showHaveAssignments;
        [PropertyClassification(new string[] { "Settings" }, "Show folders that have assignments", 1)]
        [WritableValue]
        public bool ShowHaveAssignments {
            get { return showHaveAssignments; }
            set {
                if(showHaveAssignments != value) {
                    showHaveAssignments = value;
                    OnPropertyChanged("ShowHaveAssignments");
                }
            }
        }

        /// <summary>
        /// When the setting is off, the statement is left unchanged. The first join names
        /// entity_folder.folder_id literally instead of TableName. The second join restricts the
        /// assignment cross-reference subquery to the current account. Both are inner joins, so a
        /// folder appears once for each matching assignment.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement) {
            if(!this.ShowHaveAssignments) {
                return;
            }

            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, 
                new CompositeSelectStatement.TableDefinition("entity_assignment"),
                new AndWhereSet(
                    new FieldToFieldWhereCondition("entity_assignment.entity_folder_id", "entity_folder.folder_id", QueryMatchType.Equals) {
                        FieldConverter = new KeyFieldConverter()
                    }
                    )
                ));

            statement.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.InnerJoin,
                    new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(), "account_assignment_xref")
                    {
                        IsSubQuery = true
                    },
                    new AndWhereSet(
                        new FieldToFieldWhereCondition("entity_assignment.assignment_id", "account_assignment_xref.assignment_id", QueryMatchType.Equals) {
                            FieldConverter = new KeyFieldConverter()
                        },
                        new FieldWhereCondition("account_assignment_xref.account_id", QueryMatchType.Equals, UserContextHolder.GetCurrent().GetAccount().AccountID) {
                            FieldConverter = new KeyFieldConverter()
                        }
                        )
                )
            );
        }
    }
}
