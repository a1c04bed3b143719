/*
 * Serves as the primary source for association reports. It puts the association table at the root
 * of a statement that has no primary table yet, joins entity header rows for both ends of each
 * association, and declares the columns the report can show. Apply sets the primary table, adds
 * two left outer joins on the same header table under different aliases, then fills the field
 * lists. ReportFields describes those same columns by alias and output name, so the two must be
 * kept in step. Each result row maps back to an Association action through its association_id.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.ReportFilters;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Association;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Services.Core.ReportService.AssociationFilters
{
    [Writable]
    public class AssociationDataSource : ReportFilterSourceBase, IReportFilterActionProvider
    {
        /// <summary>
        /// Derived from the Association type name. It is public so that the folder-aware filters
        /// can recognise statements rooted at this table.
        /// </summary>
        public static string ASSOCIATION_TABLE_NAME = ORMEntityAttribute.GetTableNameFromTypeName(typeof(Association).Name);
        		
		/// <summary>
		/// These aliases let the one header table be joined twice. Every field and join condition
		/// below refers to the aliases, not to the table name.
		/// </summary>
		private static string ASSOCIATION_TABLE_ALIAS = "association_table";
		private static string TO_ENTITY_ALIAS = "to_entity_table";
		private static string FROM_ENTITY_ALIAS = "from_entity_table";
		
        public override void Apply(CompositeSelectStatement statement)
        {                                    
			
			// Replaces the primary table. FilterApplies only admits statements where no primary
			// table has been set yet.
			statement.PrimaryTable = new CompositeSelectStatement.TableDefinition(ASSOCIATION_TABLE_NAME, ASSOCIATION_TABLE_ALIAS);
			
			// Links association_from_id to the header row under FROM_ENTITY_ALIAS, with
			// KeyFieldConverter applied to the comparison. The join is left outer, so associations
			// whose source has no header row still appear, with null from_ columns.
			CompositeSelectStatement.JoinDefinition toJoin = new CompositeSelectStatement.JoinDefinition(
																CompositeSelectStatement.JoinType.LeftOuter,
																new CompositeSelectStatement.TableDefinition(ORMEntityAttribute.GetTableNameFromTypeName(typeof(EntityHeaderData).Name), FROM_ENTITY_ALIAS),
																new AndWhereSet(new FieldToFieldWhereCondition(ASSOCIATION_TABLE_ALIAS + ".association_from_id", FROM_ENTITY_ALIAS + ".id", QueryMatchType.Equals)
                                                                    {
                                                                       FieldConverter = new KeyFieldConverter()
                                                                    }
                                                                )
															
															);
            statement.JoinList.Add(toJoin);
			
			// Follows the same pattern for the target end, matching association_to_id against the
			// header row under TO_ENTITY_ALIAS.
			CompositeSelectStatement.JoinDefinition fromJoin = new CompositeSelectStatement.JoinDefinition(
																CompositeSelectStatement.JoinType.LeftOuter,
																new CompositeSelectStatement.TableDefinition(ORMEntityAttribute.GetTableNameFromTypeName(typeof(EntityHeaderData).Name), TO_ENTITY_ALIAS),
																new AndWhereSet(new FieldToFieldWhereCondition(ASSOCIATION_TABLE_ALIAS + ".association_to_id", TO_ENTITY_ALIAS + ".id", QueryMatchType.Equals)
                                                                    {
                                                                       FieldConverter = new KeyFieldConverter()
                                                                    }
                                                                )
															
															);
            statement.JoinList.Add(fromJoin);
			
			// This has to run after the joins are added, because it fetches each table definition
			// from the statement by its alias.
			AddFieldList(statement);
        }
        private void AddFieldList(CompositeSelectStatement statement)
        {
            // Association columns keep their own names, which match the field names used in
            // ReportFields.
            CompositeSelectStatement.FieldDefinitionCollection fields = statement.GetTableDefinition(ASSOCIATION_TABLE_ALIAS).Fields;
            fields.Add(new CompositeSelectStatement.FieldDefinition("association_id"));
            fields.Add(new CompositeSelectStatement.FieldDefinition("association_from_id"));
            fields.Add(new CompositeSelectStatement.FieldDefinition("association_to_id"));
            fields.Add(new CompositeSelectStatement.FieldDefinition("type_role_name"));
            fields.Add(new CompositeSelectStatement.FieldDefinition("created_by"));
            fields.Add(new CompositeSelectStatement.FieldDefinition("created_on_date"));
            fields.Add(new CompositeSelectStatement.FieldDefinition("entity_folder_id"));         
            fields.Add(new CompositeSelectStatement.FieldDefinition("deleted"));
            
            fields = statement.GetTableDefinition(TO_ENTITY_ALIAS).Fields;
            // The header columns have the same names on both ends, so each one gets a to_ or from_
            // output name. Without these names the two joins would produce clashing columns.
            fields.Add(new CompositeSelectStatement.FieldDefinition("entity_type_short_name", "to_short_type_name"));
            fields.Add(new CompositeSelectStatement.FieldDefinition("entity_name", "to_name"));
            fields.Add(new CompositeSelectStatement.FieldDefinition("entity_description", "to_description"));            
            
            fields = statement.GetTableDefinition(FROM_ENTITY_ALIAS).Fields;
            fields.Add(new CompositeSelectStatement.FieldDefinition("entity_type_short_name", "from_short_type_name"));
            fields.Add(new CompositeSelectStatement.FieldDefinition("entity_name", "from_name"));
            fields.Add(new CompositeSelectStatement.FieldDefinition("entity_description", "from_description"));            
     
       }

        /// <summary>
        /// Each entry pairs a table alias and an output column name with a display label and a
        /// type, and the column names must match those added in AddFieldList. The list is built
        /// fresh on every read.
        /// </summary>
        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> fieldData = new List<ReportFieldData>();
                fieldData.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "association_id", "Association Id", typeof(string)));
                fieldData.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "association_from_id", "From Entity Id", typeof(string)));
                fieldData.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "association_to_id", "To Entity Id", typeof(string)));
                fieldData.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "type_role_name", "Association Type", typeof(string)));
                fieldData.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "created_by", "Created By", typeof(string)));
                fieldData.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "created_on_date", "Created On", typeof(System.DateTime)));
                fieldData.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "entity_folder_id", "Entity folder id", typeof(string)));                
                fieldData.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "deleted", "Is Deleted", typeof(bool)));
                
                
                fieldData.Add(new ReportFieldData(TO_ENTITY_ALIAS, "to_short_type_name", "To Type", typeof(string)));
                fieldData.Add(new ReportFieldData(TO_ENTITY_ALIAS, "to_name", "To Name", typeof(string)));
                fieldData.Add(new ReportFieldData(TO_ENTITY_ALIAS, "to_description", "To Description", typeof(string)));
                
                
                
                fieldData.Add(new ReportFieldData(FROM_ENTITY_ALIAS, "from_short_type_name", "From Type", typeof(string)));
                fieldData.Add(new ReportFieldData(FROM_ENTITY_ALIAS, "from_name", "From Name", typeof(string)));          
                fieldData.Add(new ReportFieldData(FROM_ENTITY_ALIAS, "from_description", "From Description", typeof(string)));                
                
                return fieldData.ToArray();
            }
        }
        
        /// <summary>
        /// Applies only as the first source of a statement. Once any primary table is set, this
        /// source steps aside.
        /// </summary>
        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            return jSelect.PrimaryTable == null;
        }
        
        public EntityReportAction[] GetEntities(DataRow data)
        {
			
			// Reads association_id as a string, and each row maps to exactly one Association
			// action.
			EntityReportAction ass = new EntityReportAction(typeof(Association), (string)data["association_id"]);
			return new EntityReportAction[] {  ass };
        }
        public String[] GetKeyFields()
        {

            // association_id alone identifies a row, which is the same key GetEntities reads.
            return new String[] { "association_id" };

        }
    }
}
