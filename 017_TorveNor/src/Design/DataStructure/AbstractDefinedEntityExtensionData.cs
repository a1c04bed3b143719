/*
 * Non-generic base for designer-defined extension data attached to any AbstractEntity. Both
 * constructors only forward to the generic base.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.DataStructure
{
    [DataContract]
    [Writable]
    [Exportable]
    public abstract class AbstractDefinedEntityExtensionData : AbstractDefinedEntityExtensionDataGeneric<AbstractEntity>
    {
        public AbstractDefinedEntityExtensionData(String definitionId)
            : base(definitionId)
        {
        }

        public AbstractDefinedEntityExtensionData() : base() { }
    }
}
