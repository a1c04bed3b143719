/*
 * Gives ORM entities soft-delete state (a flag, the deleting user and a timestamp), each stored as
 * an ORM field and serialized as a data member but hidden from property views and descriptions.
 * Undelete hands the entity to one DynamicORM shared by every subclass.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
    [ORMEntity]
    [DataContract]
    [Exportable]
    [Writable]
    public abstract class BaseORMEntityWithLogicalDelete : BaseORMEntity, ILogicalDeleteEntity
    {
        [ORMField]
        [DataMember]
        [ExcludeInDescription()]
        [Design.Properties.PropertyHidden]
        [WritableValue]
        public virtual bool Deleted { get; set; } = false;

        [ORMField]
        [DataMember]
        [ExcludeInDescription()]
        [Design.Properties.PropertyHidden]
        [WritableValue]
        public virtual string DeletedBy { get; set; }

        /// <summary>
        /// Starts at tick zero with UTC kind, so an entity that has never been deleted reports the
        /// earliest DateTime as UTC rather than with unspecified kind.
        /// </summary>
        private DateTime deletedOn = new DateTime(0L, DateTimeKind.Utc);
        [ORMField]
        [DataMember]
        [Design.Properties.PropertyHidden]
        [ExcludeInDescription()]
        [WritableValue]
        public virtual DateTime DeletedOn
        {
            get
            {
                return deletedOn;
            }
            set
            {
                deletedOn = value;
            }
        }

        [DoNotAllowMethodInvoke()]
        public virtual void AfterUndelete() { }

        /// <summary>
        /// Static, so it is created once on first use of the class and reused by every instance.
        /// </summary>
        private static DynamicORM orm = new DynamicORM();
        public void Undelete()
        {
            orm.Undelete(this);
        }
    }
}
