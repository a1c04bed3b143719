using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.DataStructure
{
    [DataContract]
    [Writable]
    [Exportable]
    public abstract class AbstractDefinedEntityExtensionDataGeneric<T> : AbstractEntityExtensionDataGeneric<T> where T : AbstractEntity
    {
        /// <summary>
        /// The definition id is accepted but not passed on or stored.
        /// </summary>
        public AbstractDefinedEntityExtensionDataGeneric(String definitionId) : base() 
        { 
        }

        public AbstractDefinedEntityExtensionDataGeneric() : base() { }

        /// <summary>
        /// A designer-defined extension is set by users (its structure names the action's category).
        /// </summary>
        public override bool IsUserSettable => true;
    }
}
