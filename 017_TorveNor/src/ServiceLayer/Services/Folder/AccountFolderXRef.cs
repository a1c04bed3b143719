/*
 * Represents one row of the account_folder_xref table: the permission flags that one account holds
 * on one folder. ParseDataSet turns the first table of a DataSet into an array of these objects.
 * It fills each property from the snake_case column of the same meaning. A DBNull column leaves
 * its property at the default: null for the IDs and false for the flags.
 */
using System.Data;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.Folder
{
	public class AccountFolderXRef
	{
		/// <summary>
		/// AccountID and FolderID together name the account and folder the flags apply to; both
		/// stay null when their column is DBNull.
		/// </summary>
		public string AccountID{get;set;}
		public string FolderID{get;set;}
		/// <summary>
		/// Every flag defaults to false, so a missing or DBNull column reads as "not granted".
		/// </summary>
		public bool CanView{get;set;}
		public bool CanEdit{get;set;}
		public bool CanAdd{get;set;}
		public bool CanDelete{get;set;}
		public bool CanAdministrate{get;set;}
        public bool CanSeeHidden { get; set; }
        public bool CanSeeArchived { get; set; }
		public bool CanViewBrowsePage { get; set; }
        public bool CanOpen { get; set; }
        public bool CanUse { get; set; }
        /// <summary>
        /// CustomPermission1 to CustomPermission20 are filled from custom_permission_1 to
        /// custom_permission_20, one to one.
        /// </summary>
        public bool CustomPermission1 { get; set; }
        public bool CustomPermission2 { get; set; }
        public bool CustomPermission3 { get; set; }
        public bool CustomPermission4 { get; set; }
        public bool CustomPermission5 { get; set; }
        public bool CustomPermission6 { get; set; }
        public bool CustomPermission7 { get; set; }
        public bool CustomPermission8 { get; set; }
        public bool CustomPermission9 { get; set; }
        public bool CustomPermission10 { get; set; }
        public bool CustomPermission11 { get; set; }
        public bool CustomPermission12 { get; set; }
        public bool CustomPermission13 { get; set; }
        public bool CustomPermission14 { get; set; }
        public bool CustomPermission15 { get; set; }
        public bool CustomPermission16 { get; set; }
        public bool CustomPermission17 { get; set; }
        public bool CustomPermission18 { get; set; }
        public bool CustomPermission19 { get; set; }
        public bool CustomPermission20 { get; set; }
        /// <summary>
        /// Static, so callers can build queries against the table without an instance.
        /// </summary>
        public static string TableName()
		{
			return "account_folder_xref";
		}
		
		/// <summary>
		/// Reads only ds.Tables[0]; any further tables are ignored. An empty first table gives an
		/// empty array, not null.
		/// </summary>
		public static AccountFolderXRef[] ParseDataSet(System.Data.DataSet ds)
		{
			// Null and table-less inputs are rejected up front, so the loop below can index
			// Tables[0] without a check.
			if(ds == null)
			{
				throw new System.ArgumentNullException("ds");
			}
			if(ds.Tables.Count == 0)
			{
				throw new System.ArgumentException("DataSet contains no table", "ds");
			}
			List<AccountFolderXRef> list = new List<AccountFolderXRef>();
			// One entity is built per row, and the result keeps the rows' order.
			foreach(System.Data.DataRow dataRow in ds.Tables[0].Rows)
			{
				AccountFolderXRef entity = new AccountFolderXRef();
				// DataRow.IsNull with a column name throws ArgumentException when the column is
				// absent, so the table needs every column named below even if all its values are
				// null.
				if(!dataRow.IsNull("account_id"))
				{
					// A direct string cast: a non-null account_id holding any other type throws
					// InvalidCastException instead of being converted.
					entity.AccountID = (string)dataRow["account_id"];
				}
				if(!dataRow.IsNull("folder_id"))
				{
					entity.FolderID = (string)dataRow["folder_id"];
				}
				if(!dataRow.IsNull("can_add"))
				{
					// Flag columns go through TypeUtilities.ChangeTypeWithMessage, with the column
					// name passed along, and the result is then unboxed to bool. A column stored
					// in another form than bool therefore still parses here when that helper
					// converts it.
					entity.CanAdd = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["can_add"], typeof(bool), "can_add");
				}
				if(!dataRow.IsNull("can_view"))
				{
					entity.CanView = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["can_view"], typeof(bool), "can_view");
				}
				if(!dataRow.IsNull("can_edit"))
				{
					entity.CanEdit = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["can_edit"], typeof(bool), "can_edit");
				}
				if(!dataRow.IsNull("can_administrate"))
				{
					entity.CanAdministrate = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["can_administrate"], typeof(bool), "can_administrate");
				}
				if(!dataRow.IsNull("can_delete"))
				{
					entity.CanDelete = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["can_delete"], typeof(bool), "can_delete");
				}
				if(!dataRow.IsNull("can_see_archived"))
				{
					entity.CanSeeArchived = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["can_see_archived"], typeof(bool), "can_see_archived");
				}
				if(!dataRow.IsNull("can_see_hidden"))
				{
					entity.CanSeeHidden = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["can_see_hidden"], typeof(bool), "can_see_hidden");
				}
                // The reads are independent of each other, so their order does not matter; each
                // column sets only its own property.
                if (!dataRow.IsNull("can_view_browse_page"))
                {
                    entity.CanViewBrowsePage = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["can_view_browse_page"], typeof(bool), "can_view_browse_page");
                }
                if (!dataRow.IsNull("can_open"))
                {
                    entity.CanOpen = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["can_open"], typeof(bool), "can_open");
                }
                if (!dataRow.IsNull("can_use"))
                {
                    entity.CanUse = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["can_use"], typeof(bool), "can_use");
                }
                // Custom permission columns follow the same pattern: a column that is present but
                // DBNull leaves the flag false.
                if (!dataRow.IsNull("custom_permission_1"))
                {
                    entity.CustomPermission1 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_1"], typeof(bool), "custom_permission_1");
                }
                if (!dataRow.IsNull("custom_permission_2"))
                {
                    entity.CustomPermission2 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_2"], typeof(bool), "custom_permission_2");
                }
                if (!dataRow.IsNull("custom_permission_3"))
                {
                    entity.CustomPermission3 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_3"], typeof(bool), "custom_permission_3");
                }
                if (!dataRow.IsNull("custom_permission_4"))
                {
                    entity.CustomPermission4 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_4"], typeof(bool), "custom_permission_4");
                }
                if (!dataRow.IsNull("custom_permission_5"))
                {
                    entity.CustomPermission5 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_5"], typeof(bool), "custom_permission_5");
                }
                if (!dataRow.IsNull("custom_permission_6"))
                {
                    entity.CustomPermission6 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_6"], typeof(bool), "custom_permission_6");
                }
                if (!dataRow.IsNull("custom_permission_7"))
                {
                    entity.CustomPermission7 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_7"], typeof(bool), "custom_permission_7");
                }
                if (!dataRow.IsNull("custom_permission_8"))
                {
                    entity.CustomPermission8 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_8"], typeof(bool), "custom_permission_8");
                }
                if (!dataRow.IsNull("custom_permission_9"))
                {
                    entity.CustomPermission9 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_9"], typeof(bool), "custom_permission_9");
                }
                if (!dataRow.IsNull("custom_permission_10"))
                {
                    entity.CustomPermission10 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_10"], typeof(bool), "custom_permission_10");
                }
                if (!dataRow.IsNull("custom_permission_11"))
                {
                    entity.CustomPermission11 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_11"], typeof(bool), "custom_permission_11");
                }
                if (!dataRow.IsNull("custom_permission_12"))
                {
                    entity.CustomPermission12 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_12"], typeof(bool), "custom_permission_12");
                }
                if (!dataRow.IsNull("custom_permission_13"))
                {
                    entity.CustomPermission13 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_13"], typeof(bool), "custom_permission_13");
                }
                if (!dataRow.IsNull("custom_permission_14"))
                {
                    entity.CustomPermission14 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_14"], typeof(bool), "custom_permission_14");
                }
                if (!dataRow.IsNull("custom_permission_15"))
                {
                    entity.CustomPermission15 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_15"], typeof(bool), "custom_permission_15");
                }
                if (!dataRow.IsNull("custom_permission_16"))
                {
                    entity.CustomPermission16 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_16"], typeof(bool), "custom_permission_16");
                }
                if (!dataRow.IsNull("custom_permission_17"))
                {
                    entity.CustomPermission17 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_17"], typeof(bool), "custom_permission_17");
                }
                if (!dataRow.IsNull("custom_permission_18"))
                {
                    entity.CustomPermission18 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_18"], typeof(bool), "custom_permission_18");
                }
                if (!dataRow.IsNull("custom_permission_19"))
                {
                    entity.CustomPermission19 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_19"], typeof(bool), "custom_permission_19");
                }
                if (!dataRow.IsNull("custom_permission_20"))
                {
                    entity.CustomPermission20 = (bool)TorveNor.Utilities.TypeUtilities.ChangeTypeWithMessage(dataRow["custom_permission_20"], typeof(bool), "custom_permission_20");
                }

				// A row whose columns are all DBNull is still added, as an entity with null IDs
				// and every flag false.
				list.Add(entity);
			}
			// The list grows row by row and is copied to an array at the end, so callers get a
			// fixed-size snapshot.
			return list.ToArray();
		}
	}
}
