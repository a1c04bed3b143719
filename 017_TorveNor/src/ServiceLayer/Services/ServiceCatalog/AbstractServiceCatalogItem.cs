/*
 * Defines the stored and serialized shape shared by service catalog entries, on top of the folder
 * entity base. Each backing field carries ORM and writable markers for storage and export, while
 * the matching property carries the data contract member sent over the wire, so adding a value
 * means marking both the field and its property.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;



namespace TorveNor.ServiceLayer.Services.ServiceCatalog
{
	[DataContract]
	[ORMEntity()]
	[Writable]
	[Exportable]
	public abstract class AbstractServiceCatalogItem : AbstractFolderEntity
	{
		/// <summary>
		/// The catalog id is the ORM primary key for the entity.
		/// </summary>
		[ORMPrimaryKeyField()]
        [WritableValue()]
        string serviceCatalogID;
        [DataMember]
		public String ServiceCatalogId
		{
            get { return serviceCatalogID; }
            set { serviceCatalogID = value; }
		}
        [ORMField()]
        [WritableValue()]
        double serviceCost;
        [DataMember]
        public double ServiceCost
        {
            get { return serviceCost; }
            set { serviceCost = value; }
        }
        [ORMField()]
        [WritableValue()]
        bool isCostAproximate;
        [DataMember]
        public bool IsCostAproximate
        {
            get { return isCostAproximate; }
            set { isCostAproximate = value; }
        }
        /// <summary>
        /// Stored through EnumFieldConverter; a new item starts as NoCost until set.
        /// </summary>
        [ORMField(typeof(EnumFieldConverter))]
        [WritableValue()]
        ChargeModel chargeModel = ChargeModel.NoCost;
        [DataMember]
        public ChargeModel ChargeModel
        {
            get { return chargeModel; }
            set { chargeModel = value; }
        }
        [ORMField()]
        [WritableValue()]
        int expectedDaysToComplete=-1;
        [DataMember]
        public int ExpectedDaysToComplete
        {
            get { return expectedDaysToComplete; }
            set { expectedDaysToComplete = value; }
        }
    }
}
