/*
 * Holds one serialized history entry: who changed the entity, and the change date as text already
 * formatted for the user's culture.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.EntityDetails
{
    #region DetailsHistory

    [DataContract]
    public class DetailsHistory
    {
        [DataMember]
        public string ModifiedBy { get; set; }
        [DataMember]
        public string ModifiedDate { get; set; }

    }

    #endregion
}
