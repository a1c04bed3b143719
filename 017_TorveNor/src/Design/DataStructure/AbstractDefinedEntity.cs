/*
 * Base for designer-defined ORM entities. It shows a description set on the entity when there is
 * one, falls back to the type's name otherwise, and offers no actions of its own.
 */
using System;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    [DataContract]
    public class AbstractDefinedEntity : BaseORMEntity, IPlatformEntity
    {
        /// <summary>
        /// Descriptions set for this entity in place of its type name; empty when none is set.
        /// </summary>
        [DataMember]
        public string CustomShortDescription { get; set; }

        /// <summary>
        /// When this is empty, GetEntityDescription returns the runtime type's full name instead.
        /// </summary>
        [DataMember]
        public string CustomLongDescription { get; set; }

        public String GetEntityShortName()
        {
            if (!string.IsNullOrEmpty(this.CustomShortDescription))
            {
                return this.CustomShortDescription;
            }
            // Falls back to the runtime class name (the most derived type, not this base), run
            // through SplitCamelCaseString.
            return this.GetType().Name.SplitCamelCaseString();
        }

        public string GetEntityDescription()
        {
            if (!string.IsNullOrEmpty(this.CustomLongDescription))
            {
                return this.CustomLongDescription;
            }
            return this.GetType().FullName;
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // Always an empty array, whatever user or action types are asked for.
            return new BaseActionType[0];
        }
    }
}
