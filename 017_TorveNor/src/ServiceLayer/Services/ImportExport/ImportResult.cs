using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ImportExport
{
    /// <summary>
    /// Outcome of an import: the result, the id of the imported entity (or of the folder imported
    /// into) and the error messages gathered on the way.
    /// </summary>
    [DataContract]
    public class ImportResult
    {
        public ImportResult()
        {
        }

        public ImportResult(ImportResults result, string entityId, string[] errors)
        {
            Result = result;
            EntityId = entityId;
            Errors = errors;
        }

        [DataMember]
        public ImportResults Result { get; set; }

        [DataMember]
        public string EntityId { get; set; }

        [DataMember]
        public string[] Errors { get; set; }
    }
}
