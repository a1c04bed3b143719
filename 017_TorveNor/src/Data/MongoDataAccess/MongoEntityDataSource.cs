/*
 * Exposes stored entity records as a report data source and adds a report filter that keeps only
 * rows from one folder. MongoEntityData is the record shape: private fields carry WritableValue
 * and public properties carry DataMember, each property a plain pass-through except
 * EntityFolderID. MongoEntityDataSource.GetData fetches every record for the current user context
 * from MongoHelperService and copies each property into a row whose column names come from the
 * ReportFields list. CustomCurrentFolderFilter then compares each row's entity_folder_id cell with
 * its FolderId, so the column names in ReportFields, the row keys in GetData and the name the
 * filter looks for must stay identical.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.MongoDataAccess;

namespace TorveNor.Data.MongoDataAccess
{
    /// <summary>
    /// Entity record read back from the store; its Id property is separate from the ID inherited
    /// from MongoBaseEntity, and GetData fills the id column from Id.
    /// </summary>
    public class MongoEntityData
        : MongoBaseEntity
    {
        #region Variables
        [WritableValue]
        private String id;
        [WritableValue]
        String allTagsData;
        [WritableValue]
        String entityName;
        [WritableValue]
        String entityDescription;
        /// <summary>
        /// Nothing here initialises the two dates, so an unset one stays default(DateTime), which
        /// is DateTime.MinValue.
        /// </summary>
        [WritableValue]
        DateTime createdOnDate;
        [WritableValue]
        DateTime modifiedDate;
        [WritableValue]
        String createdBy;
        [WritableValue]
        String modifiedBy;
        [WritableValue]
        String state;
        [WritableValue]
        bool archived;
        [WritableValue]
        String shortTypeName;
        [WritableValue]
        String typeName;
        [WritableValue]
        String tableName;
        #endregion

        #region Properties


        [DataMember]
        public String Id
        {
            get { return id; }
            set { this.id = value; }
        }

        [DataMember]
        public String AllTagsData
        {
            get { return allTagsData; }
            set { this.allTagsData = value; }
        }

        [DataMember]
        public String EntityName
        {
            get { return entityName; }
            set { this.entityName = value; }
        }

        [DataMember]
        public virtual String EntityDescription
        {
            get { return entityDescription; }
            set { this.entityDescription = value; }
        }

        [DataMember]
        public String State
        {
            get { return state; }
            set { this.state = value; }
        }

        [DataMember]
        public DateTime CreatedOnDate
        {
            get { return createdOnDate; }
            set { this.createdOnDate = value; }
        }

        [DataMember]
        public DateTime ModifiedDate
        {
            get { return modifiedDate; }
            set { this.modifiedDate = value; }
        }

        [DataMember]
        public String CreatedBy
        {
            get { return createdBy; }
            set { this.createdBy = value; }
        }

        [DataMember]
        public String ModifiedBy
        {
            get { return modifiedBy; }
            set { this.modifiedBy = value; }
        }

        [DataMember]
        public bool Archived
        {
            get { return archived; }
            set { this.archived = value; }
        }
        [DataMember]
        public virtual bool Hidden
        {
            get { return hidden; }
            set { this.hidden = value; }
        }

        [DataMember]
        public bool AdministratorViewOnly
        {
            get { return administratorViewOnly; }
            set { this.administratorViewOnly = value; }
        }

        /// <summary>
        /// An empty stored folder id is reported as null: a stored "" returns null and any other
        /// value returns unchanged, while the setter stores whatever it gets, empty string
        /// included.
        /// </summary>
        [DataMember]
        public String EntityFolderID { get { if (entityFolderID == string.Empty) return null; else return entityFolderID; } set { this.entityFolderID = value; } }

        [DataMember]
        public String ShortTypeName
        {
            get { return shortTypeName; }
            set { this.shortTypeName = value; }
        }

        [DataMember]
        public String TypeName
        {
            get { return typeName; }
            set { this.typeName = value; }
        }

        [DataMember]
        public String TableName
        {
            get { return tableName; }
            set { this.tableName = value; }
        }

        [DataMember]
        public bool ExcludedFromSearch
        {
            get { return excludedFromSearch; }
            set { this.excludedFromSearch = value; }
        }

        [DataMember]
        public String ExtensionTypeName
        {
            get { return extensionTypeName; }
            set { this.extensionTypeName = value; }
        }

        [WritableValue]
        bool hidden;
        [WritableValue]
        bool administratorViewOnly;
        [WritableValue]
        String entityFolderID;
        [WritableValue]
        bool excludedFromSearch;
        [WritableValue]
        String extensionTypeName;
        #endregion
        /// <summary>
        /// Raw entity payload; GetData copies no part of it into any column, so it never appears in
        /// report results.
        /// </summary>
        [DataMember]
        public byte[] EntityData
        {
            get
            {
                return entityData;
            }

            set
            {
                entityData = value;
            }
        }

        /// <summary>
        /// Leaves every field at its default (null strings, false flags, DateTime.MinValue dates),
        /// which is the state a deserializer starts from before it fills the members.
        /// </summary>
        public MongoEntityData()
        {
        }
        [WritableValue]
        private byte[] entityData;
    }

   
}

namespace TorveNor.Data.MongoDataAccess
{
    #region MongoEntityDataSource
    /// <summary>
    /// Report data source that turns every stored entity record into one table row.
    /// </summary>
    [Writable]
    [AutoRegisterReportElement("Mongo Entity Data Source", new String[] { "Common" })]
    public class MongoEntityDataSource
        : Design.Report.AbstractCustomDataSource
    {
        // Adds the ReportFields columns to the given table, or to a new one when null is passed,
        // then appends one row per record returned for the current user context; for 3 stored
        // records the table ends with 3 more rows. A table that already holds columns with these
        // names makes the column add throw, since DataColumnCollection rejects duplicate names.
        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            // First always check the table
            if (table == null)
                table = new DataTable();

            // Add the columns to the provided table
            table.Columns.AddRange(GetColumnsFromReportFields(this.ReportFields));

            // Get all the stored entity data
            MongoEntityData[] entityInformation = MongoHelperService.Instance.GetAllMongoEntityData(UserContextHolder.GetCurrent());

            // Loop over the results, build the information
            foreach (MongoEntityData infoItem in entityInformation)
            {
                // NewRow gives a row with the table's schema but does not attach it; the row joins
                // the table only at Rows.Add below.
                DataRow newRow = table.NewRow();

                // Set the dr info
                newRow["id"] = infoItem.Id;
                // Each key must be a column name created from ReportFields; a key with no matching
                // column makes the DataRow indexer throw ArgumentException.
                newRow["all_tags_data"] = infoItem.AllTagsData;
                newRow["hidden"] = (bool)infoItem.Hidden;
                newRow["administrator_view_only"] = (bool)infoItem.AdministratorViewOnly;
                // EntityFolderID gives null for an empty stored id. The folder filter reads this
                // cell back with Convert.ToString, which turns a null or DBNull cell into an empty
                // string, and compares it case-sensitively with FolderId, so a folderless record
                // matches only an empty FolderId and a cell "F1" does not match "f1".
                newRow["entity_folder_id"] = infoItem.EntityFolderID;
                newRow["entity_name"] = infoItem.EntityName;
                newRow["entity_description"] = infoItem.EntityDescription;
                newRow["state"] = infoItem.State;
                // The record dates are non-nullable, so these cells always hold a value even
                // though ReportFields types them DateTime?; an unset date lands as
                // DateTime.MinValue.
                newRow["created_on_date"] = infoItem.CreatedOnDate;
                newRow["modified_date"] = infoItem.ModifiedDate;
                newRow["created_by"] = infoItem.CreatedBy;
                newRow["modified_by"] = infoItem.ModifiedBy;
                newRow["archived"] = infoItem.Archived;
                newRow["short_type_name"] = infoItem.ShortTypeName;
                newRow["type_name"] = infoItem.TypeName;
                newRow["table_name"] = infoItem.TableName;
                newRow["excluded_from_search"] = infoItem.ExcludedFromSearch;
                newRow["extension_type_name"] = infoItem.ExtensionTypeName;
                // Add it
                table.Rows.Add(newRow);
            }

            // Return the table
            return table;
        }

        // Drives both the table schema and the row keys in GetData; the getter builds a new array
        // on every call, so a change made to a returned entry is not kept. The arguments are table
        // tag, column name, display label and column type, in that order.
        public override ReportFieldData[] ReportFields
        {
            get
            {
                return new ReportFieldData[]
                {
                    // Define the fields that will be returned from the datasource result builder
                    new ReportFieldData("MongoDBTable", "id", "Id", typeof(String)),
                    new ReportFieldData("MongoDBTable", "all_tags_data", "All Tags Data", typeof(String)),
                    new ReportFieldData("MongoDBTable", "hidden", "Hidden", typeof(bool)),
                    new ReportFieldData("MongoDBTable", "administrator_view_only", "Administrator View Only", typeof(bool)),
                    new ReportFieldData("MongoDBTable", "entity_folder_id", "Entity Folder Id", typeof(String)),
                    new ReportFieldData("MongoDBTable", "entity_name", "Entity Name", typeof(String)),
                    new ReportFieldData("MongoDBTable", "entity_description", "Entity Description", typeof(String)),
                    new ReportFieldData("MongoDBTable", "state", "State", typeof(String)),
                    new ReportFieldData("MongoDBTable", "created_on_date", "Created On Date", typeof(DateTime?)),
                    new ReportFieldData("MongoDBTable", "modified_date", "Modified Date", typeof(DateTime?)),
                    new ReportFieldData("MongoDBTable", "created_by", "Created By", typeof(String)),
                    new ReportFieldData("MongoDBTable", "modified_by", "Modified By", typeof(String)),
                    new ReportFieldData("MongoDBTable", "archived", "Archived", typeof(bool)),
                    new ReportFieldData("MongoDBTable", "short_type_name", "Short Type Name", typeof(String)),
                    new ReportFieldData("MongoDBTable", "type_name", "Type Name", typeof(String)),
                    new ReportFieldData("MongoDBTable", "table_name", "Table Name", typeof(String)),
                    new ReportFieldData("MongoDBTable", "excluded_from_search", "Excluded From Search", typeof(bool)),
                    new ReportFieldData("MongoDBTable", "extension_type_name", "Extension Type Name", typeof(String))
                };
            }
        }

        // Offered only for a definition with no data sources or filters yet; once either is
        // present this returns false.
        public override bool Applies(ReportDefinition definition)
        {
            return !definition.HasDataSourcesOrFilters();
        }

        public override string ToString()
        {
            return "Mongo Entity DataSource";
        }
    }
    #endregion
}

namespace TorveNor.Data.MongoDataAccess
{
    /// <summary>
    /// Custom implementation of the folder filter so that filters based on the current folder.
    /// </summary>
    [Writable]
    [AutoRegisterReportElement("Current Folder Filter", new string[] { "In Folders" })]
    public class CustomCurrentFolderFilter
        : AbstractCustomFilter, IFolderAwareFilter
    {
        /// <summary>
        /// This filter applies if the definition contains a data source, and that data source is a custom data source
        /// </summary>
        /// <param name="definition"></param>
        /// <returns></returns>
        public override bool Applies(ReportDefinition definition)
        {
            // Get the available fields
            ReportFieldData[] availableFields = definition.GetAvailableFields();

            // Be sure that the data source is inherited from the datasource (this should already be handled)
            if (definition.Filters != null && definition.Filters.Length > 0 && definition.Filters[0] is AbstractCustomDataSource)
            {
                // Return if this definition has a column called entity_folder_id
                if (availableFields.Contains(availableFields.Where(field => field.Name == "entity_folder_id").FirstOrDefault()))
                {
                    // Reached only when the first entry of Filters is an AbstractCustomDataSource
                    // and the Contains check passes; FirstOrDefault gives null when no field is
                    // named entity_folder_id, and Contains(null) then holds only if the field
                    // array itself has a null entry.
                    return true;
                }
            }

            // By default this shouldn't apply
            return false;
        }

        /// <summary>
        /// Returns if the current row should be included
        /// </summary>
        /// <param name="row">The row of the table to filter</param>
        /// <returns></returns>
        public override bool IncludeRow(DataRow row)
        {
            // Return the information
            if (Convert.ToString(row["entity_folder_id"]) == this.FolderId)
                return true;
            else return false;
        }

        /// <summary>
        /// The folder whose rows are included
        /// </summary>
        [PropertyHidden]
        public String FolderId { get; set; }

        /// <summary>
        /// Returns the object description
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Current Folder Filter";
        }
    }
}
