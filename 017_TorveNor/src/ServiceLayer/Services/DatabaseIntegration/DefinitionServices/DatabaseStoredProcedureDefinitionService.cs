/*
 * Stored procedure definitions are kept in a database folder and managed from here. When a
 * procedure returns data, adding or editing it runs the procedure once with its parameters'
 * default values. The returned columns become a DefinedDataStructure, which is registered through
 * DataStructureService, and a DatabaseDefinitionType row pairs the definition id with that type's
 * full name. Listing merges the folder's own definitions with those whose database_name matches
 * the folder's database. Other methods delete definitions, check that names are unique, ask the
 * database whether the procedure exists, and report on asynchronous requests.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
	[AutoRegisterService("DatabaseStoredProcedureDefinitionService", typeof(IDatabaseStoredProcedureDefinitionService))]
	public class DatabaseStoredProcedureDefinitionService : BaseEntityService<DatabaseStoredProcedureDefinition>, IDatabaseStoredProcedureDefinitionService
	{
		public static IDatabaseStoredProcedureDefinitionService Instance
		{
			get
			{
				// ServicesHolder hands out the registered service; the delegate gives it a new
				// instance to use when it needs one.
				return(IDatabaseStoredProcedureDefinitionService)ServicesHolder.GetService<IDatabaseStoredProcedureDefinitionService>(delegate()
				{
					return new DatabaseStoredProcedureDefinitionService();
				});
			}
		}

		[UserCheck]
		public void AddProcedure(AbstractUserContext context, string databaseId, DatabaseStoredProcedureDefinition procedure)
		{
			if (databaseId == null)
			{
				throw new ArgumentNullException("databaseId");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			if (procedure == null)
			{
				throw new ArgumentNullException("procedure");
			}
			// The definition is placed in the database folder before either save path runs.
			procedure.EntityFolderID = databaseId;

			// A procedure with no result set is saved as it is, with no data structure and no type
			// row.
			if (!procedure.ReturnsData)
			{
				this.Save(context, procedure);
				return;
			}

			DefinedDataStructure dataStructure = null;

			// This runs the procedure against the database, so a failure here stops the add before
			// the structure or the definition is stored.
			dataStructure = this.GetDataStructure(procedure);

			// Add DataStructure
			DataStructureService.Instance.AddDataStructure(new SystemUserContext(), dataStructure);

			// Save Procedure
			this.Save(context, procedure);

			// Records which data type belongs to this definition id, and is written only after the
			// definition is saved.
			DatabaseDefinitionType definitionType = new DatabaseDefinitionType
			{
				DefinitionId = procedure.DefinitionId,
				DefinitionTypeFullName = dataStructure.DataTypeFullName,
			};
			new ORM<DatabaseDefinitionType>().Store(definitionType);

		}

		[UserCheck]
        public void EditProcedure(AbstractUserContext context, string databaseId, DatabaseStoredProcedureDefinition procedure)
        {
			if (databaseId == null)
			{
				throw new ArgumentNullException("databaseId");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			if (procedure == null)
			{
				throw new ArgumentNullException("procedure");
			}
			// Only the fields assigned below are copied from the incoming object, so any other
			// property sent in is ignored and the stored values are kept.
			DatabaseStoredProcedureDefinition record = this.GetByID(context, procedure.DefinitionId);
			if (record == null)
			{
				throw new LoggedException(string.Format("Procedure Definition with id {0} does not exist", procedure.DefinitionId));
			}

			record.EntityFolderID = databaseId;
			record.EntityName = procedure.EntityName;
			record.StoredProcName = procedure.StoredProcName;
			record.Keys = procedure.Keys;
			record.ReturnsData = procedure.ReturnsData;

			if (!procedure.ReturnsData)
			{
				this.Save(context, record);
				return;
			}

			DefinedDataStructure dataStructure = null;

			// The structure comes from the updated record, so the procedure runs with the new keys
			// and name.
			dataStructure = this.GetDataStructure(record);

			// An existing type is updated in place. Otherwise the type and its
			// DatabaseDefinitionType row are created, as in AddProcedure, but here the record is
			// saved last.
			if (DatabaseDefinitionsHelper.IsDynamicTypeExist(record.DefinitionId))
			{
				DataStructureService.Instance.UpdateDataStructure(new SystemUserContext(), dataStructure); //update dynamic type: User has EntityWrite permission
			}
			else
			{
				DataStructureService.Instance.AddDataStructure(new SystemUserContext(), dataStructure); //add new dynamic type: User has Directory Write and EntityWrite permissions to directory

				DatabaseDefinitionType definitionType = new DatabaseDefinitionType
				{
					DefinitionId = record.DefinitionId,
					DefinitionTypeFullName = dataStructure.DataTypeFullName,
				};
				new ORM<DatabaseDefinitionType>().Store(definitionType);
			}

			this.Save(context, record);
		}

		/// <summary>
		/// Works out the result shape by running the procedure once and turning each returned
		/// column into a read-only member of the structure.
		/// </summary>
		private DefinedDataStructure GetDataStructure(DatabaseStoredProcedureDefinition procedure)
		{
			LogConstants.INTEGRATIONS.Debug("Getting return data structure for stored procedure: {0}", new object[] { procedure.EntityName });

			IORMDatabaseInterface driver = procedure.GetDriver();

			List<ProcedureParam> paramList = new List<ProcedureParam>();
			foreach (ProcedureParameterDefinition parameterDef in procedure.Keys)
			{
				// The driver maps the database type name to a .NET type and to the converter used
				// to send the value.
				Type propertyType = driver.ConvertDBTypeToNetType(parameterDef.DBTypeName);
				IORMFieldConverter propertyConverter = driver.GetMappingConverter(parameterDef.DBTypeName);
				// A null or empty default sends null. Any other default is parsed into the mapped
				// type, so "abc" for an Int32 parameter throws FormatException, and because that
				// happens before the try block it is not wrapped.
				object propertyValue = String.IsNullOrEmpty(parameterDef.DefaultValue) ? null : Convert.ChangeType(parameterDef.DefaultValue, propertyType);
				if (propertyValue != null)
					DatabaseDefinitionsHelper.CheckPropertyValue(propertyValue, propertyConverter, parameterDef.Name, driver);
				LogConstants.INTEGRATIONS.Debug("Setting SP parameter {0} to {1}", new object[] { parameterDef.Name, propertyValue });

				// Direction is carried over so output and input-output parameters are declared as
				// such.
				paramList.Add(new ProcedureParam(parameterDef.Name, propertyValue, propertyConverter) { Direction = parameterDef.Direction });
			}

			ExecuteStoredProcedureWithReturn procedureCommand = new ExecuteStoredProcedureWithReturn(procedure.StoredProcName, procedure.SchemaName, paramList.ToArray())
			{
				MustAddRefCursor = false,
				IsQuoted = procedure.IsProcedureNameQuoted
			};

			// Every failure below, including the no-data check and the null-structure check, is
			// rethrown as the general "Failed to run" LoggedException, with the original as its
			// inner exception.
			try
			{
				// Runs synchronously under the current user from UserContextHolder, not the
				// context passed to AddProcedure or EditProcedure.
				QueryPreview procedureReturnResult = QueryDefinitionService.DirectInstance.RunReturnSetSQLStatementSync(UserContextHolder.GetCurrent(), 
					procedure.DBType, procedure.ConnectionString, procedureCommand, procedure.AgentId, procedure.EntityFolderID);

				LogConstants.INTEGRATIONS.Debug("Procedure returned, now checking the data that was returned.");
				// A null result, a null column array and an empty column array all count as "no
				// data".
				if (procedureReturnResult == null || procedureReturnResult.Columns == null || procedureReturnResult.Columns.Length < 1)
					throw new LoggedException(string.Format("The {0} Procedure does not return any data. Try to change values of the input parameters or check the Stored Procedure in database.", procedure.StoredProcName));

				DefinedDataStructure dataStructure = null;
				// An existing type is reused so that its members get rebuilt. A new one is created
				// in the ProcedureDefinition.Types folder and named database, "_Proc_", then
				// entity name, for example "Sales_Proc_GetOrders".
				if (!String.IsNullOrEmpty(procedure.DefinitionId) && DatabaseDefinitionsHelper.IsDynamicTypeExist(procedure.DefinitionId))
				{
					dataStructure = DatabaseDefinitionsHelper.GetDefinedDataStructureById(procedure.DefinitionId, true, false);
				}
				else
				{
					string dataStructureEntityName = string.Format("{0}_Proc_{1}", StringUtils.StripInvalidCharactersFromLanguageName(procedure.DatabaseName), procedure.EntityName);
					dataStructure = DatabaseDefinitionsHelper.CreateDefinedDataStructure("ProcedureDefinition.Types",
						dataStructureEntityName, DatabaseDefinitionsHelper.GetProcedureDefinitionTypesFolder().FolderID); // add new type: User has Directory Write and EntityWrite permissions to directory
				}

				if (dataStructure == null)
				{
					throw new ArgumentNullException("data");
				}

				List<DefinedDataTypeDataMember> propertiesList = new List<DefinedDataTypeDataMember>();
				
				// Collect all properties to the list
				LogConstants.INTEGRATIONS.Debug("Setting return type properties.");
				foreach (ColumnInfo column in procedureReturnResult.Columns)
				{
					LogConstants.INTEGRATIONS.Debug("Property {0} being added", new object[] { column.ColumnName });
					Type fieldType = TypeUtilities.FindTypeByFullName(column.FullTypeName, true);
					// A Nullable<int> column becomes int, and whether it may be null is kept in
					// AllowNull instead.
					if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(System.Nullable<>))
					{
						// use the underlying value type, the same as with regular CRUD creation.
						fieldType = Nullable.GetUnderlyingType(fieldType);
					}
					// To avoid SQL errors - cut too long field names
					string fieldRelationshipName = StringUtils.GetPropertyNameFromDataBaseFieldName(column.ColumnName).Length > DatabaseDriver.MaxLengthIndetifier ?
						"field_" + ORMHelper.GetNextSequence().ToString() : StringUtils.GetPropertyNameFromDataBaseFieldName(column.ColumnName);
					// A property name longer than DatabaseDriver.MaxLengthIndetifier is replaced
					// by "field_" plus the next sequence number. Whenever the name differs from
					// the column, even only in case, the real column name is kept as the override
					// so the loader can still match it.
					propertiesList.Add(new DefinedDataTypeDataMember()
					{
						RelationshipName = fieldRelationshipName,
						IsList = false,
						RelatedToDataType = fieldType.FullName,
						AllowNull = column.AllowNull,
						// Provide a DatabaseFieldName when it's different from the RelationshipName
						// this is required because the loader can get a case sensitive column name that differs from the case in the data structure.  (for example doing a SQL exec and getting a different column name case
						// that we we have in the data structure.)
						DatabaseFieldNameOverride = column.ColumnName.Equals(fieldRelationshipName) ? null : column.ColumnName,
						IsOverrideDatabaseFieldName = !column.ColumnName.Equals(fieldRelationshipName),
						IsIntegratedField = true // read-only
					});
				}
				// The member list is replaced as a whole, so members of a reused structure that no
				// longer match a returned column are dropped.
				dataStructure.Children = propertiesList.ToArray();

				return dataStructure;
			}
			catch (Exception e)
			{
				throw new LoggedException(string.Format("Failed to run the {0} Procedure and create DefinedDataStructure. Try to change values of parameters or check the Stored Procedure in database.", procedure.StoredProcName), e);
			}
		}

		[UserCheck]
		public DatabaseStoredProcedureDefinition[] GetProcedures(AbstractUserContext context, string databaseId)
		{
			if (databaseId == null)
			{
				throw new ArgumentNullException("databaseId");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Definitions stored in the folder count only when they have no database name.
			List<DatabaseStoredProcedureDefinition> procedureList = new List<DatabaseStoredProcedureDefinition>(this.GetByFolderID(context, databaseId)
				.Where(t => string.IsNullOrEmpty(t.DatabaseName)).ToArray());

			// With no folder or no DatabaseData extension, only the folder's own definitions are
			// returned.
			Folder.Folder database = FolderService.Instance.GetByID(context, databaseId);
			if (database == null)
			{
				return procedureList.ToArray();
			}

			DatabaseData databaseData = database.GetExtensionData<DatabaseData>();
			if (databaseData == null)
			{
				return procedureList.ToArray();
			}

			// Adds definitions from any folder whose database_name equals the database entity's
			// name.
			procedureList.AddRange(this.orm.Fetch(new WhereCondition[] { new FieldWhereCondition("database_name", QueryMatchType.Equals, databaseData.GetEntity().EntityName) }, false, false));

			return procedureList.ToArray();
		}

		[UserCheck]
		public void DeleteProcedures(AbstractUserContext context, string databaseId, string[] Ids) 
		{
			if (databaseId == null)
			{
				throw new ArgumentNullException("databaseId");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			// Ids are deleted one by one and the loop stops at the first failure, so earlier
			// deletions stay done. A null Ids array makes Array.ForEach throw
			// ArgumentNullException. Only definition rows are deleted here, and data structures
			// and type rows are left unchanged.
			Array.ForEach(Ids, delegate(string id) 
			{
				try
				{
					this.GetORM().Delete(id);
				}
				catch (Exception ex)
				{
					throw new LoggedException(string.Format("error deleting ProcedureDefinition id = {0}", id), ex);
				}
			});
		}

		/// <summary>
		/// Waits at most 45 seconds for the status.
		/// </summary>
		public RequestStatus GetRequestStatus(AbstractUserContext context, string requestId)
		{
			// get the request data, only wait for 45 seconds
			// most http timeouts are 60 seconds
			return this.GetRequestStatusWithTimeout(context, requestId, TimeSpan.FromSeconds(45));
		}

		public RequestStatus GetRequestStatusWithTimeout(AbstractUserContext context, string requestId, TimeSpan maxTime)
		{
			// get the request data, wait for at most the time provided
			return AsyncRequestHolder.GetRequestStatus(context, requestId, maxTime);
		}

		/// <summary>
		/// Reads the error that AsyncRequestHolder holds for the request.
		/// </summary>
		public string GetRequestError(AbstractUserContext context, string requestId)
		{
			return AsyncRequestHolder.GetRequestError(context, requestId);
		}

		private Log log = new Log("Database");

		/// <summary>
		/// Whether another procedure definition of the database, not excludedDefinitionId, has this
		/// name.
		/// </summary>
		public bool ExistsProcedure(AbstractUserContext context, string databaseId, string name, string excludedDefinitionId)
		{
			// Uses GetProcedures, so both kinds of listed definitions are checked. The name match
			// is exact and case-sensitive, and a null excludedDefinitionId excludes only
			// definitions whose id is null.
			return this.GetProcedures(context, databaseId).Any(p => p.EntityName == name && p.DefinitionId != excludedDefinitionId);
		}

		[UserCheck]
		public bool DoesDBProcedureExist(AbstractUserContext context, string databaseId, string procedureId)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			if (databaseId == null)
			{
				throw new ArgumentNullException("databaseId");
			}
			if (procedureId == null)
			{
				throw new ArgumentNullException("procedureId");
			}
			// Connection details come from the definition's own database data. The databaseId
			// argument appears only in the error message.
			DatabaseStoredProcedureDefinition definition = this.GetByID(context, procedureId);
			if (definition == null)
			{
				throw new LoggedException(string.Format("The DatabaseStoredProcedureDefinition with id = {0} is not found", procedureId));
			}

			DatabaseData databaseData = definition.GetDatabaseData();
			if (databaseData == null)
			{
				throw new LoggedException(string.Format("The DatabaseDefinition with id = {0} is not found", databaseId));
			}
			var dbType = databaseData.DBType;
			var connectionString = databaseData.ConnectionString;
			string procName = definition.StoredProcName;
			string procSchema = definition.SchemaName;
			// The database entity's id is passed as the agent id to the existence check.
			var agentId = databaseData.EntityId;

			return DatabaseDriversHelper.DoesProcedureExit(dbType, connectionString, procName, procSchema, agentId);
		}
	}
}
