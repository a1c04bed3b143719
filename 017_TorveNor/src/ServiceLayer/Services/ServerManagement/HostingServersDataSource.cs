/*
 * Defines a writable report source over Server entities, registered as Hosting Servers in the
 * Hosting category, with actions exposed. Apply makes the server table the primary table and
 * left-joins the folder table, so each row carries its folder's name as a group name. It then
 * selects every ORM-mapped field of Server. ReportFields advertises the extra group name column
 * next to the base fields. The folder table name is read once from the Folder entity's ORM
 * attribute and kept for later calls.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    [Writable]
    [AutoRegisterReportElement( "Hosting Servers", new string[] { "Hosting" } )]
    public class HostingServersDataSource : BaseORMReportSource<Server>
    {
        public HostingServersDataSource()
        {
            ExposeActions = true;
        }

        const string ENTITY_FOLDER_ID = "entity_folder_id";
        const string FOLDER_ID = "folder_id";

        const string FOLDER_TABLE_ALIAS = "ENTITY_FOLDER";
        const string GROUP_NAME_ALIAS = "GROUP_NAME";

        string folderTableName;
        private string FolderTableName
        {
            get
            {
                // The name is looked up lazily and cached in the field, and a null or empty result
                // is looked up again on the next call.
                if ( String.IsNullOrEmpty( folderTableName ) )
                {
                    var folderEntityAttr = ORMEntityAttribute.Of(typeof(TorveNor.ServiceLayer.Services.Folder.Folder));
                    folderTableName = folderEntityAttr.GetTableName( typeof( TorveNor.ServiceLayer.Services.Folder.Folder ) );
                    
                }

                return folderTableName;
            }
        }

        public override void Apply( CompositeSelectStatement statement )
        {

            var tableDefinition = new CompositeSelectStatement.TableDefinition

            ( TableName );
            statement.PrimaryTable = tableDefinition;

            // Skips the join when the statement already joins the folder table, so calling Apply
            // twice on one statement does not add a second join.
            if ( !statement.JoinExists( FolderTableName ) )
            {
                
                // With a server table named servers, the keys are servers.entity_folder_id and
                // ENTITY_FOLDER.folder_id.
                string localKey = string.Format( "{0}.{1}", this.TableName, ENTITY_FOLDER_ID  );
                string foreignKey = string.Format( "{0}.{1}", FOLDER_TABLE_ALIAS, FOLDER_ID );
                var folderTableDefinition = new CompositeSelectStatement.TableDefinition( FolderTableName, FOLDER_TABLE_ALIAS );
                // Only entity_name is taken from the folder table, renamed GROUP_NAME. The left
                // join keeps servers that have no folder, and those rows have no group name.
                folderTableDefinition.AllFields = false;
                folderTableDefinition.Fields.Add( new CompositeSelectStatement.FieldDefinition( "entity_name", GROUP_NAME_ALIAS ) );
                statement.JoinList.Add( new CompositeSelectStatement.JoinDefinition( CompositeSelectStatement.JoinType.LeftJoin, folderTableDefinition,
                    new OrWhereSet( new FieldToFieldWhereCondition( localKey, foreignKey, QueryMatchType.Equals ) { FieldConverter = new KeyFieldConverter() } ) ) );
            }

            // Must follow the PrimaryTable assignment, since AddFieldList finds the Server table's
            // definition in the statement by its ORM table name.
            AddFieldList( typeof( Server ), statement );
        }

        private void AddFieldList( Type tableType, CompositeSelectStatement jSelect )
        {

            ORMEntityAttribute attr = ORMEntityAttribute.Of(tableType) ;
            string tableName = attr.GetTableName( tableType );

            CompositeSelectStatement.FieldDefinitionCollection fields = jSelect.GetTableDefinition( tableName ).Fields;
            DataMemberAccessor[] dataMemberAccessor = DataUtilities.GetDataMemberAccessorsForClass( tableType, false, false, false );
            foreach ( DataMemberAccessor dataMember in dataMemberAccessor )
            {
                ORMFieldAttribute fieldAttr = ORMFieldAttribute.Of( dataMember );
                // Only members that carry an ORM field attribute become selected fields.
                if ( fieldAttr != null )
                {
                    fields.Add( new CompositeSelectStatement.FieldDefinition( fieldAttr.GetFieldName( dataMember ), true ) );
                }
            }
        }


        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get
            {
                var fieldList = new List<ReportFieldData>();
                fieldList.AddRange( base.ReportFields );
                // Uses the same alias pair as Apply, ENTITY_FOLDER and GROUP_NAME, so this field
                // maps to the joined column.
                fieldList.Add( new ReportFieldData( FOLDER_TABLE_ALIAS, GROUP_NAME_ALIAS, "Group Name", typeof( string ) ) );
                return fieldList.ToArray();
            }
        }
    }

}
