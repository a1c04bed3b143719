using System;
using System.Runtime.Serialization;

using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Report
{
    public class ReportGroupActionResult
    {
        ReportGroupActionResultType type;
        public ReportGroupActionResultType Type
        {
            get { return type; }
            set { type = value; }
        }
        string value;
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }


    /// <summary>
    /// AUTO-doc markup: <para type="description">This class represents an entity the report is interested in acting on. This entity is likely what the report is about in some capacity.</para>
    /// </summary>
    [DataContract]
    public class EntityReportAction : IEquatable<EntityReportAction>
    {
        /// <summary>
        /// Type name and id together identify the entity; the image id takes no part in equality.
        /// </summary>
        string entityTypeName;
        string entityID;
        string entityImageId;



        public EntityReportAction()
        {

        }
        public EntityReportAction(Type entityType, string entityId)
        {
            entityTypeName = entityType.FullName;
            entityID = entityId;
        }

        /// <summary>
        /// AUTO-doc markup: <para type="description">the type of the entity.</para>
        /// </summary>
        [DataMember()]
        public string EntityTypeName
        {
            get { return entityTypeName; }
            set { entityTypeName = value; }
        }
        /// <summary>
        /// AUTO-doc markup: <para type="description">the id of the entity.</para>
        /// </summary>
        [DataMember()]
        public string EntityID
        {
            get { return this.entityID; }
            set
            {
                this.entityID = value;
            }
        }

        [DataMember()]
        public string EntityImageId
        {
            get { return this.entityImageId; }
            set { this.entityImageId = value; }
        }

        #region IEquatable<EntityReportAction> Members


        /// <summary>
        /// Compares the id and type name; it throws if this instance has a null id or type name.
        /// </summary>
        public bool Equals(EntityReportAction other)
        {
            if(other == null)
            {
                return false;
            }

            if(this==other)
            {
                return true;
            }


            return EntityID.Equals(other.EntityID) && EntityTypeName.Equals(other.EntityTypeName);
        }
        /// <summary>
        /// Null fields hash as zero so it stays consistent with Equals; XOR makes the result
        /// independent of field order.
        /// </summary>
        public override int GetHashCode()
        {
            int hash1 = entityID == null?0:entityID.GetHashCode();
            int hash2 = entityTypeName == null?0:entityTypeName.GetHashCode();
            return hash1 ^ hash2;
        }
        #endregion
    }
}
