/*
 * Builds the base query for association reports. It makes the association table the primary table
 * and left-joins the entity header data table twice, once for each end of the association. Apply
 * sets the primary table and both joins, and AddFieldList then selects columns through the table
 * aliases. ReportFields describes the same columns, using the renamed names for the entity
 * columns, so the two lists must stay in step. FilterApplies lets this source act only on a
 * statement with no primary table yet, and GetEntities and GetKeyFields expose association_id as
 * the row key for report actions.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.Association;

namespace TorveNor.Services.Core.ReportService.AssociationFilters;

[Writable]
public class AssociationDataSource : ReportFilterSourceBase, IReportFilterActionProvider
{
	/// <summary>
	/// Public so that BaseAssociationFolderAwareFilter can recognise statements built here. The
	/// table name is derived from the Association type name.
	/// </summary>
	public static string ASSOCIATION_TABLE_NAME = ORMEntityAttribute.GetTableNameFromTypeName(typeof(Association).Name);
	/// <summary>
	/// The aliases differ because the same header table is joined twice, and each join needs its
	/// own name.
	/// </summary>
	private static string ASSOCIATION_TABLE_ALIAS = "association_table";
	private static string TO_ENTITY_ALIAS = "to_entity_table";
	private static string FROM_ENTITY_ALIAS = "from_entity_table";

	public AssociationDataSource()
	{
		
	}

	public override void Apply(CompositeSelectStatement statement)
	{
		// Replaces the primary table outright. FilterApplies allows this only when the statement
		// has none yet.
		statement.PrimaryTable = new CompositeSelectStatement.TableDefinition(ASSOCIATION_TABLE_NAME, ASSOCIATION_TABLE_ALIAS);
		
		// A left join keeps associations whose from-side entity has no header row. For those rows
		// the from columns are null.
		CompositeSelectStatement.JoinDefinition fromJoin = new CompositeSelectStatement.JoinDefinition(
			CompositeSelectStatement.JoinType.LeftJoin,
			new CompositeSelectStatement.TableDefinition(
				ORMEntityAttribute.GetTableNameFromTypeName(typeof(EntityHeaderData).Name),
				FROM_ENTITY_ALIAS),
			new AndWhereSet(
				new FieldToFieldWhereCondition(ASSOCIATION_TABLE_ALIAS + ".association_from_id", FROM_ENTITY_ALIAS+ ".id", QueryMatchType.Equals)
				{
					FieldConverter = new KeyFieldConverter()
				}));
		statement.JoinList.Add(fromJoin);
		
		// The same left join for the to side, under a second alias of the same table.
		CompositeSelectStatement.JoinDefinition toJoin = new CompositeSelectStatement.JoinDefinition(
			CompositeSelectStatement.JoinType.LeftJoin,
			new CompositeSelectStatement.TableDefinition(
				ORMEntityAttribute.GetTableNameFromTypeName(typeof(EntityHeaderData).Name),
				TO_ENTITY_ALIAS),
			new AndWhereSet(
				new FieldToFieldWhereCondition(ASSOCIATION_TABLE_ALIAS + ".association_to_id", TO_ENTITY_ALIAS + ".id", QueryMatchType.Equals)
				{
					FieldConverter = new KeyFieldConverter()
				}));
		statement.JoinList.Add(toJoin);
		
		// Must run after the joins, because AddFieldList finds each table by its alias through
		// GetTableDefinition.
		AddFieldList(statement);
	}

	private void AddFieldList(CompositeSelectStatement statement)
	{
		CompositeSelectStatement.FieldDefinitionCollection associationFields = statement.GetTableDefinition(ASSOCIATION_TABLE_ALIAS).Fields;
			
		associationFields.Add(new CompositeSelectStatement.FieldDefinition("association_id"));
		associationFields.Add(new CompositeSelectStatement.FieldDefinition("association_from_id"));
		associationFields.Add(new CompositeSelectStatement.FieldDefinition("association_to_id"));
		associationFields.Add(new CompositeSelectStatement.FieldDefinition("type_role_name"));
		associationFields.Add(new CompositeSelectStatement.FieldDefinition("created_by"));
		associationFields.Add(new CompositeSelectStatement.FieldDefinition("created_on_date"));
		associationFields.Add(new CompositeSelectStatement.FieldDefinition("entity_folder_id"));
		associationFields.Add(new CompositeSelectStatement.FieldDefinition("deleted"));

		CompositeSelectStatement.FieldDefinitionCollection toEntityFields = statement.GetTableDefinition(TO_ENTITY_ALIAS).Fields;
		
		// Both joined tables have entity_type_short_name, entity_name and entity_description. The
		// to_ and from_ output names keep the two sets of result columns apart.
		toEntityFields.Add(new CompositeSelectStatement.FieldDefinition("entity_type_short_name", "to_short_type_name"));
		toEntityFields.Add(new CompositeSelectStatement.FieldDefinition("entity_name", "to_name"));
		toEntityFields.Add(new CompositeSelectStatement.FieldDefinition("entity_description", "to_description"));

		CompositeSelectStatement.FieldDefinitionCollection fromEntityFields = statement.GetTableDefinition(FROM_ENTITY_ALIAS).Fields;
		
		fromEntityFields.Add(new CompositeSelectStatement.FieldDefinition("entity_type_short_name", "from_short_type_name"));
		fromEntityFields.Add(new CompositeSelectStatement.FieldDefinition("entity_name", "from_name"));
		fromEntityFields.Add(new CompositeSelectStatement.FieldDefinition("entity_description", "from_description"));
	}

	/// <summary>
	/// Built fresh on each read. Each entry gives a table alias, a result column name, a display
	/// label and a value type. The entity entries use the renamed names such as to_name, matching
	/// AddFieldList.
	/// </summary>
	public override ReportFieldData[] ReportFields
	{
		get
		{
			List<ReportFieldData> fields = new List<ReportFieldData>();
			fields.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "association_id", "Association Id", typeof(string)));
			fields.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "association_from_id", "From Entity Id", typeof(string)));
			fields.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "association_to_id", "To Entity Id", typeof(string)));
			fields.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "type_role_name", "Association Type", typeof(string)));
			fields.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "created_by", "Created By", typeof(string)));
			// These are the only non-string fields: created_on_date is typed as DateTime and
			// deleted as bool.
			fields.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "created_on_date", "Created On", typeof(DateTime)));
			fields.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "entity_folder_id", "Entity folder id", typeof(string)));
			fields.Add(new ReportFieldData(ASSOCIATION_TABLE_ALIAS, "deleted", "Is Deleted", typeof(bool)));

			fields.Add(new ReportFieldData(TO_ENTITY_ALIAS, "to_short_type_name", "To Type", typeof(string)));
			fields.Add(new ReportFieldData(TO_ENTITY_ALIAS, "to_name", "To Name", typeof(string)));
			fields.Add(new ReportFieldData(TO_ENTITY_ALIAS, "to_description", "To Description", typeof(string)));

			fields.Add(new ReportFieldData(FROM_ENTITY_ALIAS, "from_short_type_name", "From Type", typeof(string)));
			fields.Add(new ReportFieldData(FROM_ENTITY_ALIAS, "from_name", "From Name", typeof(string)));
			fields.Add(new ReportFieldData(FROM_ENTITY_ALIAS, "from_description", "From Description", typeof(string)));
			
			return fields.ToArray();
		}
	}

	/// <summary>
	/// Applies only to a statement that has no primary table, so this source starts a query and
	/// never joins into one that already has a primary table.
	/// </summary>
	public override bool FilterApplies(CompositeSelectStatement jSelect)
	{
		return jSelect.PrimaryTable == null;
	}

	public EntityReportAction[] GetEntities(DataRow data)
	{
		// Expects the row's association_id column to hold a string. The cast throws for DBNull or
		// any other type.
		return new EntityReportAction[]{ new EntityReportAction(typeof(Association), (string)data["association_id"]) };
	}

	/// <summary>
	/// Uses the same key column as GetEntities.
	/// </summary>
	public string[] GetKeyFields()
	{
		return new string[]{ "association_id" };
	}
}
