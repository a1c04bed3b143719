/*
 * Restricts any report whose rows carry an entity_folder_id to rows the current account may access
 * with at least one chosen permission. Rows with a null folder id are always kept. Apply does
 * nothing when no table is found, when no permission is chosen or when the account is an
 * administrator. Otherwise it left joins entity_folder as "parents" to reach each folder's
 * security_folder_id. It then left joins vwGetFolderPerms as "aXref", filtered by account, by the
 * chosen permission columns OR-ed together and by the folder. A WHERE clause then keeps only rows
 * whose folder matched a permission row. Distinct is set at the end.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using static TorveNor.Data.ORMapper.CompositeSelectStatement;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Services.Core.ReportService.FolderFilters
{
    [Writable]
    public class RespectPermissions : EntityFilterBase
    {
        /// <summary>
        /// The row column that links each row to its folder; both joins and the null check use it.
        /// </summary>
        protected override string OnField => "entity_folder_id";

        /// <summary>
        /// Maps the labels a user picks to vwGetFolderPerms columns. Permissions exposes the keys,
        /// and Apply silently ignores chosen labels that are not keys here.
        /// </summary>
        private Dictionary<string, string> permissionFields = new Dictionary<string, string> {
            { "Must Have Use", "can_use" },
            { "Must Have Open", "can_open" },
            { "Must Have View", "can_view" },
            { "Must Have Edit", "can_edit" },
            { "Must Have Add", "can_add" },
            { "Must Have Delete",  "can_delete" },
            { "Must Have Administrate", "can_administrate" },
            { "Must Have See Hidden", "can_see_hidden" },
            { "Must Have See Archived", "can_see_archived" },
            { "Must Have View Browse Page", "can_view_browse_page" }
        };

        /// <summary>
        /// The default requires View, and ResetToDefault restores that same default.
        /// </summary>
        private string[] perChosen = new string[] { "Must Have View" };

        [PropertyClassification(new string[] { "Settings" }, "Permissions", 0)]
        [StringList(nameof(Permissions))]
        [WritableValue]
        public string[] PermissionsChosen
        {
            get => this.perChosen;
            set
            {
                // This is a reference comparison, so a new array with the same contents still
                // counts as a change.
                if (this.perChosen != value)
                {
                    this.perChosen = value;
                    this.OnPropertyChanged(nameof(this.PermissionsChosen));
                }
            }
        }

        [PropertyHidden]
        protected string[] Permissions => this.permissionFields.Select(p => p.Key).ToArray();

        /// <summary>
        /// Assigning a new array always passes the setter's reference check, so a change
        /// notification is raised even when the contents are already the default.
        /// </summary>
        public override void ResetToDefault()
        {
            this.PermissionsChosen = new string[] { "Must Have View" };
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // With no current table there is nothing to attach the filter to. With no chosen
            // permission the filter is skipped; both checks return before any account lookup.
            if (this.GetCurrentTableName(statement) == null)
                return;
            else if (this.PermissionsChosen.Length == 0)
                return;

            Account account = UserContextHolder.GetCurrent().GetAccount();

            // Administrators get no joins or conditions at all.
            if (account.IsAdministrator())
                return;

            // The alias "parents" lets this join coexist with entity_folder as the primary table,
            // a case checked further down.
            TableDefinition entityFolderTable = new TableDefinition("entity_folder", "parents");
            entityFolderTable.AllFields = false;
            WhereCondition folderJoin = new FieldToFieldWhereCondition(this.getFullFieldName(statement, this.OnField), string.Format("{0}.{1}", entityFolderTable.AliasName, "folder_id"), QueryMatchType.Equals)
            {
                FieldConverter = new KeyFieldConverter()
            };
            // A left join keeps rows whose folder id is null or unknown, so they can reach the
            // IsNull branch of the WHERE clause.
            statement.JoinList.Add(new JoinDefinition(JoinType.LeftJoin, entityFolderTable, new AndWhereSet(folderJoin)));


            TableDefinition extraTable = new TableDefinition("vwGetFolderPerms", "aXref");
            extraTable.AllFields = false;
            AndWhereSet whereSet = new AndWhereSet();
            whereSet.WhereConditions.Add(new FieldWhereCondition(string.Format("{0}.{1}", extraTable.AliasName, "account_id"), QueryMatchType.Equals, account.AccountID)
            {
                FieldConverter = new KeyFieldConverter()
            });

            if (this.PermissionsChosen.Length > 0)
            {
                // For example, choosing "Must Have View" and "Must Have Edit" gives aXref.can_view
                // = true OR aXref.can_edit = true.
                OrWhereSet anyPermissionsSet = new OrWhereSet();
                foreach(string chosenPermission in this.PermissionsChosen)
                {
                    if (this.permissionFields.TryGetValue(chosenPermission, out string value))
                        anyPermissionsSet.WhereConditions.Add(new FieldWhereCondition(String.Format("{0}.{1}", extraTable.AliasName, value), QueryMatchType.Equals, true));
                }

                // If none of the chosen labels is known, no permission condition is added. Any
                // permission row for the account and folder then matches.
                if (anyPermissionsSet.WhereConditions.Count > 0)
                    whereSet.WhereConditions.Add(anyPermissionsSet);
            }

            // A permission row can match through the parent folder's security_folder_id or, when
            // the primary table is entity_folder, through the row's own folder_id.
            OrWhereSet folderMatchSet = new OrWhereSet();
            folderMatchSet.WhereConditions.Add(new FieldToFieldWhereCondition(string.Format("{0}.{1}", extraTable.AliasName, "folder_id"), string.Format("{0}.{1}", entityFolderTable.AliasName, "security_folder_id"), QueryMatchType.Equals) { FieldConverter = new KeyFieldConverter() });
            if (this.GetCurrentTableName(statement) == "entity_folder")
                folderMatchSet.WhereConditions.Add(new FieldToFieldWhereCondition(string.Format("{0}.{1}", extraTable.AliasName, "folder_id"), this.getFullFieldName(statement, "folder_id"), QueryMatchType.Equals) { FieldConverter = new KeyFieldConverter() });
            whereSet.WhereConditions.Add(folderMatchSet);

            // vwGetFolderPerms is left joined on the row's folder, so rows with no matching
            // permission row for this account are kept and judged by the WHERE clause below;
            // Distinct removes any duplicate rows.
            statement.JoinList.Add(new JoinDefinition(JoinType.LeftJoin, extraTable, new AndWhereSet(whereSet)));
            // A row passes if its folder id is null, or if its folder resolves through parents to
            // a matched aXref row. When the left join finds no permission row, aXref.folder_id is
            // null, so the equality branches fail and the row is removed.
            OrWhereSet security = new OrWhereSet();
            security.WhereConditions.Add(new FieldWhereCondition(this.getFullFieldName(statement, this.OnField), QueryMatchType.IsNull, true));

            AndWhereSet secureFolderConditions = new AndWhereSet(
                new FieldToFieldWhereCondition(this.getFullFieldName(statement, this.OnField), string.Format("{0}.{1}", entityFolderTable.AliasName, "folder_id"), QueryMatchType.Equals)
                {
                    FieldConverter = new KeyFieldConverter()
                },
                new FieldToFieldWhereCondition(String.Format("{0}.{1}", entityFolderTable.AliasName, "security_folder_id"), String.Format("{0}.{1}", "aXref", "folder_id"), QueryMatchType.Equals)
                {
                    FieldConverter = new KeyFieldConverter()
                });

            security.WhereConditions.Add(secureFolderConditions);

            // When folders themselves are being listed, a folder whose own id matches a permission
            // row also passes.
            if (this.GetCurrentTableName(statement) == "entity_folder")
                security.WhereConditions.Add(new FieldToFieldWhereCondition(this.getFullFieldName(statement, "folder_id"), "aXref.folder_id", QueryMatchType.Equals)
                {
                    FieldConverter = new KeyFieldConverter()
                });

            statement.WhereConditions.WhereConditions.Add(security);
            statement.Distinct = true;

        }
    }
}
