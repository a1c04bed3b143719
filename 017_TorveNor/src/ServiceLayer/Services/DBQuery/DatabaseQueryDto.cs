/*
 * Serializable transfer shape for DatabaseQuery used by DBQueryService. It copies the id, script,
 * folder, name and connection id in both directions through its constructor and ToDbEntity.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [DataContract]
    public class DatabaseQueryDto
    {
        public DatabaseQueryDto()
        {
        }

        public DatabaseQueryDto(DatabaseQuery query)
        {
            Id = query.Id;
            Script = query.Script;
            EntityFolderID = query.EntityFolderID;
            EntityName = query.EntityName;
            ConnectionStringId = query.ConnectionStringId;
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Script { get; set; }

        [DataMember]
        public string EntityFolderID { get; set; }

        [DataMember]
        public string EntityName { get; set; }

        [DataMember]
        public string ConnectionStringId { get; set; }

        /// <summary>
        /// RunOnImport is not part of the DTO, so entities built here always carry its default of
        /// false.
        /// </summary>
        public DatabaseQuery ToDbEntity()
        {
            return new DatabaseQuery
            {
                Id = Id,
                Script = Script,
                EntityFolderID = EntityFolderID,
                EntityName = EntityName,
                ConnectionStringId = ConnectionStringId
            };
        }
    }
}
