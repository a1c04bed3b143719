/*
 * Holds the persisted settings shared by table and view definitions. These are the names, the
 * column list, the key column names and the named access patterns. They also include the read-step
 * flags Count, Exists, GetAll and GetById, and the action-context override. Each private field
 * carries ORMField and WritableValue, and each DataMember property reads or writes its field
 * directly, with no checks. This class has no ORMEntity attribute; subclasses such as
 * DatabaseTableDefinition carry it and inherit GetTypesFolder from here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    /// <summary>
    /// Base for a table or view of an integrated database: its name, columns, the steps offered for
    /// it and its named access patterns (sets of fields to select rows by).
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    public abstract class BaseDatabaseTableDefinition : AbstractDatabaseDefinition
    {
        [ORMField]
        [WritableValue]
        private string tableName;

        [ORMField]
        [WritableValue]
        private string schemaName;

        [ORMField]
        [WritableValue]
        private bool isTableNameQuoted;

        /// <summary>
        /// The column definitions are kept as one value through ORMBinaryFieldConverter, and so is
        /// accessDefinitions further down. The key names below use StringArrayFieldConverter
        /// instead, since they are plain strings.
        /// </summary>
        [ORMField(typeof(ORMBinaryFieldConverter))]
        [WritableValue]
        private ParameterDefinition[] fields;

        [ORMField(typeof(StringArrayFieldConverter))]
        [WritableValue]
        private string[] keys;

        [ORMField(typeof(ORMBinaryFieldConverter))]
        [WritableValue]
        private DatabaseTableAccessDefinition[] accessDefinitions;

        [ORMField]
        [WritableValue]
        private bool count;

        [ORMField]
        [WritableValue]
        private bool exists;

        [ORMField]
        [WritableValue]
        private bool getAll;

        [ORMField]
        [WritableValue]
        private bool getById;

        [ORMField]
        [WritableValue]
        private bool overrideActionContext;

        /// <summary>
        /// The type name and the column name are plain strings and are not checked against Fields
        /// or against the OverrideActionContext flag, so both may hold values while the flag is
        /// off.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string overrideActionContextType;

        [ORMField]
        [WritableValue]
        private string overrideActionContextID;

        /// <summary>
        /// Names of the key columns.
        /// </summary>
        [DataMember]
        public string[] Keys
        {
            // The Keys of query and procedure definitions hold parameter definitions, but these
            // are column names only.
            get { return keys; }
            set { keys = value; }
        }

        [DataMember]
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        [DataMember]
        public string SchemaName
        {
            get { return schemaName; }
            set { schemaName = value; }
        }

        [DataMember]
        public bool IsTableNameQuoted
        {
            get { return isTableNameQuoted; }
            set { isTableNameQuoted = value; }
        }

        /// <summary>
        /// The columns of the table.
        /// </summary>
        [DataMember]
        public ParameterDefinition[] Fields
        {
            get { return fields; }
            set { fields = value; }
        }

        [DataMember]
        public DatabaseTableAccessDefinition[] AccessDefinitions
        {
            get { return accessDefinitions; }
            set { accessDefinitions = value; }
        }

        [DataMember]
        public bool Count
        {
            get { return count; }
            set { count = value; }
        }

        [DataMember]
        public bool Exists
        {
            get { return exists; }
            set { exists = value; }
        }

        [DataMember]
        public bool GetAll
        {
            get { return getAll; }
            set { getAll = value; }
        }

        [DataMember]
        public bool GetById
        {
            get { return getById; }
            set { getById = value; }
        }

        /// <summary>
        /// When set, report rows of this table act on the entity of type OverrideActionContextType
        /// whose id is in the column named OverrideActionContextID.
        /// </summary>
        [DataMember]
        public bool OverrideActionContext
        {
            get { return overrideActionContext; }
            set { overrideActionContext = value; }
        }

        [DataMember]
        public string OverrideActionContextType
        {
            get { return overrideActionContextType; }
            set { overrideActionContextType = value; }
        }

        [DataMember]
        public string OverrideActionContextID
        {
            get { return overrideActionContextID; }
            set { overrideActionContextID = value; }
        }

        /// <summary>
        /// One access step per access definition, named after it.
        /// </summary>
        public DatabaseTableAccess[] GetAccesses()
        {
            // A null accessDefinitions gives an empty array instead of an exception. Otherwise the
            // steps follow the order of the definitions. A fresh array is built on every call, so
            // adding or removing items in the result leaves accessDefinitions unchanged.
            return (accessDefinitions ?? new DatabaseTableAccessDefinition[0]).Select(a => new DatabaseTableAccess(a)).ToArray();
        }

        protected override Folder.Folder GetTypesFolder()
        {
            // DatabaseTableDefinition does not override this, so table definitions also return the
            // table-definition types folder.
            return DatabaseDefinitionsHelper.GetTableDefinitionTypesFolder();
        }
    }
}
