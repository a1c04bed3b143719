/*
 * Persisted definition of a stored procedure on an integrated database. It holds the procedure
 * name and schema, whether the name is quoted, its parameters and whether it returns data. The
 * class carries ORMEntity itself and does not derive from the table base. Its properties pass
 * values straight to their fields. GetTypesFolder points procedure definitions at their own types
 * folder.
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
    /// A stored procedure of an integrated database with its parameters.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    [Exportable]
    public class DatabaseStoredProcedureDefinition : AbstractDatabaseDefinition
    {
        [ORMField]
        [WritableValue]
        private string storedProcName;

        /// <summary>
        /// The schema is kept apart from storedProcName, and nothing here joins the two into one
        /// qualified name.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string schemaName;

        [ORMField]
        [WritableValue]
        private bool isProcedureNameQuoted;

        /// <summary>
        /// Unlike the string column names of BaseDatabaseTableDefinition, these keys are procedure
        /// parameter definitions, stored as one value through ORMBinaryFieldConverter.
        /// </summary>
        [ORMField(typeof(ORMBinaryFieldConverter))]
        [WritableValue]
        private ProcedureParameterDefinition[] keys;

        [ORMField]
        [WritableValue]
        private bool returnsData;

        [DataMember]
        public string StoredProcName
        {
            get { return storedProcName; }
            set { storedProcName = value; }
        }

        [DataMember]
        public string SchemaName
        {
            get { return schemaName; }
            set { schemaName = value; }
        }

        [DataMember]
        public bool IsProcedureNameQuoted
        {
            get { return isProcedureNameQuoted; }
            set { isProcedureNameQuoted = value; }
        }

        /// <summary>
        /// The procedure parameters.
        /// </summary>
        [DataMember]
        public ProcedureParameterDefinition[] Keys
        {
            get { return keys; }
            set { keys = value; }
        }

        [DataMember]
        public bool ReturnsData
        {
            get { return returnsData; }
            set { returnsData = value; }
        }

        protected override Folder.Folder GetTypesFolder()
        {
            return DatabaseDefinitionsHelper.GetProcedureDefinitionTypesFolder();
        }
    }
}
