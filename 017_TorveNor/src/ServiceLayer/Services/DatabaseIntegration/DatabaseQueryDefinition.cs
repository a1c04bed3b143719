/*
 * Persisted definition of a SQL query on an integrated database. It holds the query text, its
 * parameters and the options that decide whether and how rows come back. The properties read and
 * write their fields directly with no checks, so any combination of output options can be stored.
 * GetTypesFolder points query definitions at their own types folder, separate from the table and
 * procedure ones.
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
    /// A SQL query on an integrated database, with its parameters and how its rows are returned.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    [Exportable]
    public class DatabaseQueryDefinition : AbstractDatabaseDefinition
    {
        /// <summary>
        /// The query text goes through TextFieldConverter, while the other string fields below use
        /// the plain ORMField mapping.
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string query;

        /// <summary>
        /// The parameter definitions are stored as one value through ORMBinaryFieldConverter.
        /// QueryDefinitionContext.Store always writes at least an empty array here.
        /// </summary>
        [ORMField(typeof(ORMBinaryFieldConverter))]
        [WritableValue]
        private QueryParameterDefinition[] keys;

        [ORMField]
        [WritableValue]
        private bool returnsData;

        [ORMField]
        [WritableValue]
        private bool outputCount;

        /// <summary>
        /// OutputOption, OutputTypeName, OutputHeaderRow and CSVDelimiter are never set by
        /// QueryDefinitionContext, so edits made there leave these values as they were.
        /// </summary>
        [ORMField]
        [WritableValue]
        private OutputQueryOption outputOption;

        [ORMField]
        [WritableValue]
        private string outputTypeName;

        [ORMField]
        [WritableValue]
        private bool outputHeaderRow;

        [ORMField]
        [WritableValue]
        private string csvDelimiter;

        [DataMember]
        public string Query
        {
            get { return query; }
            set { query = value; }
        }

        /// <summary>
        /// The query parameters.
        /// </summary>
        [DataMember]
        public QueryParameterDefinition[] Keys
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

        [DataMember]
        public bool OutputCount
        {
            get { return outputCount; }
            set { outputCount = value; }
        }

        [DataMember]
        public OutputQueryOption OutputOption
        {
            get { return outputOption; }
            set { outputOption = value; }
        }

        /// <summary>
        /// Full name of the type chosen for the rows (Select Type).
        /// </summary>
        [DataMember]
        public string OutputTypeName
        {
            get { return outputTypeName; }
            set { outputTypeName = value; }
        }

        [DataMember]
        public bool OutputHeaderRow
        {
            get { return outputHeaderRow; }
            set { outputHeaderRow = value; }
        }

        [DataMember]
        public string CSVDelimiter
        {
            get { return csvDelimiter; }
            set { csvDelimiter = value; }
        }

        protected override Folder.Folder GetTypesFolder()
        {
            return DatabaseDefinitionsHelper.GetQueryDefinitionTypesFolder();
        }
    }
}
