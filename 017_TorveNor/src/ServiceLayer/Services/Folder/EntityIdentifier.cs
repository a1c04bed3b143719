using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// The name and id of an entity, as read from entity_header_data.
    /// </summary>
    [DataContract]
    public class EntityIdentifier
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Reads the "entity_name" and "id" columns of the first table of the dataset.
        /// </summary>
        public static EntityIdentifier[] ParseDataSet(DataSet ds)
        {
            if (ds == null)
            {
                throw new ArgumentNullException("ds");
            }

            List<EntityIdentifier> list = new List<EntityIdentifier>();
            if (ds.Tables != null && ds.Tables.Count > 0)
            {
                foreach (DataRow currRow in ds.Tables[0].Rows)
                {
                    string name = currRow.IsNull("entity_name") ? null : (string)currRow["entity_name"];
                    string id = currRow.IsNull("id") ? null : (string)currRow["id"];

                    list.Add(new EntityIdentifier() { Id = id, Name = name });
                }
            }

            return list.ToArray();
        }
    }
}
