/*
 * Serializable data contract carrying a stored procedure definition's id and name; the copying
 * constructor reads DefinitionId and StoredProcName, so its argument must not be null.
 */
using System;

using System.Runtime.Serialization;
using TorveNor.ServiceLayer;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices.Comunication
{
    [DataContract]
    public class ProcedureInfo
    {
        public ProcedureInfo()
        {

        }

        public ProcedureInfo(DatabaseStoredProcedureDefinition data)
        {
            Id = data.DefinitionId;
            Name = data.StoredProcName;
        }

        [DataMember]
        public String Id { get; set; }
        [DataMember]
        public String Name { get; set; }
    }
}
