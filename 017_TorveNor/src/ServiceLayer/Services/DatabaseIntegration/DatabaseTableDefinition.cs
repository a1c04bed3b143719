/*
 * Persisted table definition that adds the write side to BaseDatabaseTableDefinition. It adds an
 * identity column name and flags for Insert, Update, InsertOrUpdate and Delete, next to the
 * inherited read flags, columns, keys and access definitions. It overrides nothing, so it uses the
 * base GetTypesFolder, and its properties pass values straight to their fields.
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
    /// A table of an integrated database, with the write steps offered for it.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    [Exportable]
    public class DatabaseTableDefinition : BaseDatabaseTableDefinition
    {
        [ORMField]
        [WritableValue]
        private string identityColumn;

        /// <summary>
        /// The four write flags are independent booleans. Nothing here stops InsertOrUpdate from
        /// being on while Insert and Update are off.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool insert;

        [ORMField]
        [WritableValue]
        private bool update;

        [ORMField]
        [WritableValue]
        private bool insertOrUpdate;

        [ORMField]
        [WritableValue]
        private bool delete;

        [DataMember]
        public string IdentityColumn
        {
            get { return identityColumn; }
            set { identityColumn = value; }
        }

        [DataMember]
        public bool Insert
        {
            get { return insert; }
            set { insert = value; }
        }

        [DataMember]
        public bool Update
        {
            get { return update; }
            set { update = value; }
        }

        [DataMember]
        public bool InsertOrUpdate
        {
            get { return insertOrUpdate; }
            set { insertOrUpdate = value; }
        }

        [DataMember]
        public bool Delete
        {
            get { return delete; }
            set { delete = value; }
        }
    }
}
