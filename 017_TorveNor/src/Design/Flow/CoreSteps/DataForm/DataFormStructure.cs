/*
 * Data structure definition for data form records: new instances are stored in the database, use a
 * code-generation template path and take DataFormBaseType as their default superclass.
 */
using System;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.DataForm
{
    [ORMEntity]
    [DataContract]
    [Writable]
    [Exportable]
    public class DataFormStructure : DefinedDataStructure
    {
        public DataFormStructure()
            : base()
        {
            // Because the constructor sets it, every new structure defaults to database storage
            // until the writable StorageOption property is changed.
            StorageOption = StorageOption.DatabaseStored;
            this.TemplateForType = "TorveNor.Utilities.CodeGeneration.Templates.AbstractDefinedEntityDataStructure.vm";
        }

        [PropertyHidden]
        public override Type DefaultSuperClass
        {
            get
            {
                return typeof(DataFormBaseType);
            }
        }

        /// <summary>
        /// Determines how to store the instances of this type.
        /// </summary>
        /// <returns>The storage option</returns>
        [PropertyHidden]
        [DataMember, WritableValue]
        public override StorageOption StorageOption { get { return base.StorageOption; } set { base.StorageOption = value; } }
    }
}
