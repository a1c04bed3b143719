/*
 * Describes a database structure whose generated type derives from BaseLeasedORMEntity instead of
 * BaseORMEntity, listed under its own tree heading. Everything else, actions included, comes from
 * SimpleDataStructure.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// A database structure whose rows are leased: derived from BaseLeasedORMEntity.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class LeasedDataStructure : SimpleDataStructure
    {
        public LeasedDataStructure()
        {
            // Repeats the storage choice of the base constructor, which has already run.
            StorageOption = StorageOption.DatabaseStored;
        }

        [PropertyHidden]
        public override Type DefaultSuperClass => typeof(BaseLeasedORMEntity);

        [PropertyHidden]
        public override string TreeName => "Database Structures [Leased]";
    }
}
