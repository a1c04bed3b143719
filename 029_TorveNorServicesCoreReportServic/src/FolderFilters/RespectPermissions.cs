/*
 * Keeps only report rows whose folder grants the current user at least one of the chosen
 * permissions, checked through a folder permission view. Apply left-joins entity_folder as parents
 * to reach each row's security folder, then left-joins the view as aXref, filtered to this
 * account, that folder and the chosen flags. It keeps rows with no folder, rows whose security
 * folder has a matching permission row and, for the folder data source, rows whose own folder
 * matches. Administrators and an empty choice skip the filter.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Services.Core.ReportService.FolderFilters
{
    [Writable()]
    public class RespectPermissions : EntityFilterBase
    {
        protected override string OnField
        {
            get { return "entity_folder_id"; }
        }

        /// <summary>
        /// Maps each label that PermissionsChosen can hold to its flag column in the view; a chosen
        /// label not found here is skipped in Apply.
        /// </summary>
        Dictionary<string, string> permissionFields = new Dictionary<string, string>
        {
            { "Must Have Use", "can_use" },
            { "Must Have Open", "can_open" },
            { "Must Have View", "can_view" },
            { "Must Have Edit", "can_edit" },
            { "Must Have Add", "can_add" },
            { "Must Have Delete", "can_delete" },
            { "Must Have Administrate", "can_administrate" },
            { "Must Have See Hidden", "can_see_hidden" },
            { "Must Have See Archived", "can_see_archived" },
            { "Must Have View Browse Page", "can_view_browse_page" }
        };

        [PropertyHidden()]
        protected string[] Permissions
        {
            // Returns the labels of permissionFields.
            get { return permissionFields.Select(p => p.Key).ToArray(); }
        }
        #region IReportFilter Members

        public override void Apply(CompositeSelectStatement statement)
        {
            //If we don't have a folder to look at, return everything
            if (GetCurrentTableName(statement) == null || PermissionsChosen.Length == 0)
                return;

            Account currentAccount = UserContextHolder.GetCurrent().GetAccount();

            //Admins get to see everything
            if (currentAccount.IsAdministrator())
                return;

            // The alias parents lets entity_folder be joined here even when it is also the data
            // source table.
            CompositeSelectStatement.TableDefinition parentTxr = new CompositeSelectStatement.TableDefinition("entity_folder", "parents");
            parentTxr.AllFields = false;

            //Automatically allo foldes that inherit their security. If there are no parents than deault to unrestricted.
            WhereCondition isInheritingFolder = new FieldToFieldWhereCondition(getFullFieldName(statement, OnField), String.Format("{0}.{1}", parentTxr.AliasName, "folder_id"), QueryMatchType.Equals)
            {
                FieldConverter = new KeyFieldConverter()
            };
            // A left join, so rows whose folder has no entity_folder row survive with null parent
            // columns instead of vanishing before the where clause.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.Left, parentTxr, 
                new AndWhereSet(isInheritingFolder)
            ));

            CompositeSelectStatement.TableDefinition xRefTableDef = new CompositeSelectStatement.TableDefinition("vwGetFolderPerms", "aXref");
            xRefTableDef.AllFields = false;

            AndWhereSet whereOnsForPermissionXRef = new AndWhereSet();

            //Always require that the xref is to the current user
            whereOnsForPermissionXRef.WhereConditions.Add(new FieldWhereCondition(String.Format("{0}.{1}", xRefTableDef.AliasName, "account_id"), QueryMatchType.Equals, currentAccount.AccountID){ FieldConverter = new KeyFieldConverter()});

            //if there are any checked, apply them in an or statement
            if (PermissionsChosen.Length > 0)
            {
                OrWhereSet orSetOfPermissions = new OrWhereSet();
                foreach (string p in PermissionsChosen)
                {
                    String sqlFieldName;
                    // Example: choosing Must Have View and Must Have Edit gives aXref.can_view =
                    // true OR aXref.can_edit = true, and a permission row with either flag
                    // qualifies.
                    if(permissionFields.TryGetValue(p, out sqlFieldName))
                        orSetOfPermissions.WhereConditions.Add(new FieldWhereCondition(String.Format("{0}.{1}", xRefTableDef.AliasName, sqlFieldName), QueryMatchType.Equals, true));
                }

                // If no chosen label maps to a column, no flag condition is added, and any
                // permission row for this account and folder satisfies the join.
                if(orSetOfPermissions.WhereConditions.Count > 0)
                    whereOnsForPermissionXRef.WhereConditions.Add(orSetOfPermissions);
            }

            OrWhereSet folderMatchForXRef = new OrWhereSet();
            folderMatchForXRef.WhereConditions.Add(new FieldToFieldWhereCondition(String.Format("{0}.{1}", xRefTableDef.AliasName, "folder_id"), String.Format("{0}.{1}", parentTxr.AliasName, "security_folder_id"), QueryMatchType.Equals) { FieldConverter = new KeyFieldConverter() });
            // For a folder data source, a permission row on the folder itself also counts, in
            // addition to one on its security folder.
            if (GetCurrentTableName(statement) == "entity_folder")
                folderMatchForXRef.WhereConditions.Add(new FieldToFieldWhereCondition(String.Format("{0}.{1}", xRefTableDef.AliasName, "folder_id"), getFullFieldName(statement, "folder_id"), QueryMatchType.Equals) { FieldConverter = new KeyFieldConverter() });
            whereOnsForPermissionXRef.WhereConditions.Add(folderMatchForXRef);

            // Left join on the entity's folder, so rows with no matching permission row for this
            // user are kept with empty permission columns and judged by the conditions below.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.Left, xRefTableDef, new AndWhereSet(whereOnsForPermissionXRef)));

            // A row passes if any branch holds: it has no folder, there is a permission row on the
            // parent's security folder or, for folder data sources, there is one on the folder
            // itself.
            OrWhereSet originalWhere = new OrWhereSet();
            originalWhere.WhereConditions.Add(new FieldWhereCondition(getFullFieldName(statement, OnField), QueryMatchType.IsNull, true));

            // When the permission join found nothing, aXref.folder_id is null and the equality is
            // not true in SQL. This branch then fails, and the row is dropped unless its folder is
            // null.
            var parentWhere = new AndWhereSet(
                new FieldToFieldWhereCondition(getFullFieldName(statement, OnField), String.Format("{0}.{1}", parentTxr.AliasName, "folder_id"), QueryMatchType.Equals)
                {
                    FieldConverter = new KeyFieldConverter()
                }, 
                new FieldToFieldWhereCondition(String.Format("{0}.{1}", parentTxr.AliasName, "security_folder_id"), String.Format("{0}.{1}", "aXref", "folder_id"), QueryMatchType.Equals)
                {
                    FieldConverter = new KeyFieldConverter()
                }
            );
            originalWhere.WhereConditions.Add(parentWhere);

            bool ifFolderDatasource = GetCurrentTableName(statement) == "entity_folder";
            if (ifFolderDatasource)
            {
                originalWhere.WhereConditions.Add(new FieldToFieldWhereCondition(getFullFieldName(statement, "folder_id"), "aXref.folder_id", QueryMatchType.Equals)
                {
                    FieldConverter = new KeyFieldConverter()
                });
            }

            statement.WhereConditions.WhereConditions.Add(originalWhere);

            // The OR in the permission join can match more than one aXref row per result row;
            // Distinct collapses the repeats.
            statement.Distinct = true;
        }


        /// <summary>
        /// Defaults to Must Have View, so a new filter requires view permission.
        /// </summary>
        private string[] perChosen = new string[] { "Must Have View" };
        [WritableValue()]
        [StringList("Permissions")]
        [PropertyClassification(new string[] { "Settings" }, "Permissions", 0)]
        public string[] PermissionsChosen
        {
            get { return perChosen; }
            set
            {
                // Compares array references, so a new array holding the same labels still counts
                // as a change and raises the notice.
                if (!(perChosen == value))
                {
                    perChosen = value;
                    this.OnPropertyChanged("PermissionsChosen");
                }
            }
        }
        #endregion



    }
}
