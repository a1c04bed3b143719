/*
 * Adds one row per assignment role on each folder to a folder report, with the role type's name
 * and three computed columns. Apply inner joins folder to assignment role and role to role type.
 * It then adds select fields whose aliases match the extra entries that ReportFields appends to
 * the base class's fields. The computed columns call database functions in the current schema,
 * whose name is looked up through the report's database driver and cached.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;

namespace TorveNor.Services.Core.ReportService.FolderFilters {
	[Writable()]
	public class AssignmentRolesForFolders : BaseORMReportSource<Folder>
	{
		public override void Apply(CompositeSelectStatement statement) {
			base.Apply(statement);

			// A statement with no primary table gets none of the joins or role fields below.
			if (statement.PrimaryTable == null)
				return;


			// Both joins below are inner, so a folder with no assignment role rows drops out, and
			// a folder with several roles appears once per role.
			CheckRoleType();

			// Joins the AssignmentRole table to the Folder Table.
			statement.JoinList.Add(
				new CompositeSelectStatement.JoinDefinition(
					CompositeSelectStatement.JoinType.Inner,
					new CompositeSelectStatement.TableDefinition( roleTableName),
					new AndWhereSet(
						new FieldToFieldWhereCondition(
							this.Driver.Driver.GetSafeFieldName(folderTableName, folderIdField, false, false),
							this.Driver.Driver.GetSafeFieldName(roleTableName, entityFolderIdField, false, false))
							{ 
								FieldConverter = new KeyFieldConverter()
							})));

			// Joins the AssignmentRoleType Table for Role Name.
			statement.JoinList.Add(
				new CompositeSelectStatement.JoinDefinition(
					CompositeSelectStatement.JoinType.Inner,
					new CompositeSelectStatement.TableDefinition(roleTypeTableName),
					new AndWhereSet(
						// Matching the fields
						new FieldToFieldWhereCondition(
							this.Driver.Driver.GetSafeFieldName(roleTableName, "role_type_id", false, false),
							this.Driver.Driver.GetSafeFieldName(roleTypeTableName, "assignment_role_type_id", false, false))
						{
							FieldConverter = new KeyFieldConverter()
						})));

			// Get the fields of the role type table.
			CompositeSelectStatement.FieldDefinitionCollection RoleFields = statement.GetTableDefinition(roleTypeTableName).Fields;

			// Adding the name field to the select statement.
			RoleFields.Add(new CompositeSelectStatement.FieldDefinition("entity_name", "role_entity_name", false));

			// Add Assignments.
			RoleFields.Add(new CompositeSelectStatement.FieldDefinition("role_NativeAssignments", "role_NativeAssignments", false)
			{
				IsExpression = true,
				ExpressionValue = GetExpressionValue(false),
			});

			// Add all assignments, including the default ones.
			RoleFields.Add(new CompositeSelectStatement.FieldDefinition("role_AllAssignments", "role_AllAssignments", false)
			{ 
				IsExpression = true,
				ExpressionValue = GetExpressionValue(true),
			});

			// New Column, checking whether they are asigned default.
			RoleFields.Add(new CompositeSelectStatement.FieldDefinition("role_IsAssignedDefault", "role_IsAssignedDefault", false)
			{
				IsExpression = true,
				ExpressionValue = $"{CurrentSchemaName}.{IS_ASSIGNED_DEFAULT}({this.Driver.Driver.GetSafeFieldName(roleTableName, assignedRoleIdField, false, false)})"
			});
		}

		[PropertyHidden()]
		public override ReportFieldData[] ReportFields
		{
			get
			{
				// Each entry added here uses the same alias as the field Apply selects
				// (role_entity_name and the three role_ expressions), so a rename must be made in
				// both places.
				List<ReportFieldData> list = new(base.ReportFields);
				DataMemberAccessor[] allRoleType = DataUtilities.GetDataMemberAccessorsForClass(typeof(AssignmentRoleType), true, false, false);

				//New column with the name of the roles.
				list.Add(new ReportFieldData(
						roleTypeTableName,
						"role_entity_name",
						"Role Name",
						typeof(string))
					);

				//Add our three expression fields.
				list.Add(new ReportFieldData(
						roleTypeTableName,
						"role_NativeAssignments",
						"Role " + StringUtils.SplitCamelCaseString("NativeAssignments"),
						typeof(string))
					{
						TypeOfFieldConverter = typeof(BigVarchar),
						IsExpression = true,
						ExpressionValue = this.GetExpressionValue(false)
					});

				list.Add(new ReportFieldData(
						roleTypeTableName,
						"role_AllAssignments",
						"Role " + StringUtils.SplitCamelCaseString("AllAssignments"),
						typeof(string))
					{
						TypeOfFieldConverter = typeof(BigVarchar),
						IsExpression = true,
						ExpressionValue = GetExpressionValue(true)
					});

				// Repeats the IsAssignedRoleDefault call built in Apply, passing the joined role's
				// assignment_role_id.
				list.Add(new ReportFieldData(
						roleTypeTableName,
						"role_IsAssignedDefault",
						"Role " + StringUtils.SplitCamelCaseString("IsAssignedDefault"),
						typeof(bool))
					{ 
						IsExpression = true,
						ExpressionValue = $"{CurrentSchemaName}.{IS_ASSIGNED_DEFAULT}({this.Driver.Driver.GetSafeFieldName(roleTableName, assignedRoleIdField, false, false)})"
					});

				return list.ToArray();
			}
		}

		// Gets the expression value to populate within the table.
		private string GetExpressionValue(bool ShowDefaultAssigned)
		{
			// Both names are qualified through the driver so the expression points at the joined
			// folder and role tables.
			string FolderID = this.Driver.Driver.GetSafeFieldName(folderTableName, folderIdField, false, false);
			// For example, with ShowDefaultAssigned false and a schema named dbo, the result is
			// dbo.GetAllRoleAssignmentsForFolder(folder id field,role id field,0); true changes
			// only the final 0 to 1.
			string RoleID = this.Driver.Driver.GetSafeFieldName(roleTableName, assignedRoleIdField, false, false);

			// The last argument decides whether the default assignments are included.
			if (!ShowDefaultAssigned)
				return $"{CurrentSchemaName}.{PROC_GET_ALL_ASSIGNEMENTS}({FolderID},{RoleID},0)";
			else
				return $"{CurrentSchemaName}.{PROC_GET_ALL_ASSIGNEMENTS}({FolderID},{RoleID},1)";
		}

		//Create our Mappers for our ORM.
		private ORM<AssignmentRole> roleORM = null;
		/// <summary>
		/// Both mapper fields stay null until CheckRoleType runs during Apply.
		/// </summary>
		private ORM<AssignmentRoleType> roleTypeORM = null;

		// Current Schema Name Logic.
		#region SchemaName
		string currentSchemaName = null;
		/// <summary>
		/// Gets the current schema name of the instance database.
		/// </summary>
		/// <value>
		/// The name of the current schema.
		/// </value>
		private String CurrentSchemaName
		{
			get
			{
				// A null or empty cached value triggers a lookup, so an empty result is looked up
				// again on the next access.
				if (string.IsNullOrEmpty(currentSchemaName))
				{
					// With no Report attached nothing is looked up and null is returned, so Report
					// must be set before Apply or ReportFields builds the expressions.
					if (this.Report != null)
					{
						// Asks the report's database driver for the schema of its connection
						// string.
						currentSchemaName = this.Report.DatabaseDriver.Driver.GetCurrentSchema(this.Report.DatabaseDriver.ConnectionString);
					}
				}
				return currentSchemaName;
			}
		}
		#endregion

		/// <summary>
		/// Creates each ORM mapper only while its field is null, so later Apply calls reuse the
		/// same instances.
		/// </summary>
		private void CheckRoleType() { 
			if (roleORM == null) { 
				roleORM = new ORM<AssignmentRole>();
			}

			if (roleTypeORM == null) { 
				roleTypeORM = new ORM<AssignmentRoleType>();
			}
		}

		#region Constants

		/// <summary>
		/// Table names are read from each entity's ORM attribute when the instance is constructed,
		/// so the joins follow the mapped names.
		/// </summary>
		private string folderTableName =
			ORMEntityAttribute.Of(typeof(Folder)).GetTableName(typeof(Folder));
		private string roleTableName =
			ORMEntityAttribute.Of(typeof(AssignmentRole)).GetTableName(typeof(AssignmentRole));
		private string roleTypeTableName =
			ORMEntityAttribute.Of(typeof(AssignmentRoleType)).GetTableName(typeof(AssignmentRoleType));

		/// <summary>
		/// The first join matches folder_id on the folder table to entity_folder_id on the role
		/// table.
		/// </summary>
		private string folderIdField = "folder_id";
		private string entityFolderIdField = "entity_folder_id";
		/// <summary>
		/// Role key passed to both database functions and used by the role-type join's source
		/// table.
		/// </summary>
		private string assignedRoleIdField = "assignment_role_id";

		/// <summary>
		/// Database function names used in the expression columns, each prefixed with
		/// CurrentSchemaName.
		/// </summary>
		private const string PROC_GET_ALL_ASSIGNEMENTS = "GetAllRoleAssignmentsForFolder";
		private const string IS_ASSIGNED_DEFAULT = "IsAssignedRoleDefault";
		#endregion
	}
}
