/*
 * Gives report filters a generic base tied to one ORM entity type. The entity's table name and key
 * column are both read from its ORMEntityAttribute: the table name decides whether the filter
 * applies to a select statement, and the key column decides which row actions it exposes. The ORM
 * instance and the table name are created lazily and kept per filter instance, so subclasses can
 * call Apply, FilterApplies or GetEntities in any order. Subclasses add the real filtering in
 * Apply and switch row actions on through ExposeActions.
 */
using System;
using System.Data;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.CoreSteps.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Report.Service.ORMFilters
{
    /// <summary>
    /// BaseORMReportFilter extends ReportFilterBase for filters bound to the table of an ORM entity type.
    /// It implements IReportFilterActionProvider; its FilterApplies returns true when the statement contains the entity's table.
    /// </summary>
    [Writable]
    abstract public class BaseORMReportFilter<T> : ReportFilterBase, IReportFilterActionProvider, IReportFilter where T : BaseORMEntity
    {
        
        /// <summary>
        /// Null until Orm or CheckType first runs; both create it the same way, so whichever runs
        /// first creates the single instance that is then kept.
        /// </summary>
        private ORM<T> orm;

        /// <summary>
        /// The ORM instance for the entity type, created on first access.
        /// </summary>
        protected ORM<T> Orm
        {
            get
            {
                if (orm == null) orm = new ORM<T>();
                return orm;
            }
        }
        /// <summary>
        /// Ensures the ORM instance for the entity type is created.
        /// </summary>
        protected void CheckType()
        {
            if (this.orm == null) this.orm = new ORM<T>();
        }

        private string tableName;

        /// <summary>
        /// Returns the table name for the current ORM type.
        /// </summary>
        protected virtual string TableName
        {
            get
            {
                // The name is looked up only while the cache is null or empty, so a type whose
                // attribute yields an empty name is looked up again on every access.
                if (string.IsNullOrEmpty(this.tableName))
                {
                    ORMEntityAttribute att = ORMEntityAttribute.Of(typeof(T));
                    this.tableName = att.GetTableName(typeof(T));
                }

                return this.tableName;
            }
        }

        protected BaseORMReportFilter() { }
        /// <summary>
        /// Applies the filter to the select statement; the base implementation only ensures the ORM instance exists.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            // Overrides should call this base so the lazily created ORM instance exists before
            // they read the field directly.
            this.CheckType();
        }
        /// <summary>
        /// This method is used as a check to see if the filter applies to the select statement. It returns whether the statement contains the entity's table.
        /// </summary>
        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            return jSelect.TableExists(this.TableName);
        }

        /// <summary>
        /// False by default, so GetEntities returns an empty array until a subclass sets
        /// ExposeActions.
        /// </summary>
        bool exposeActions;
        protected bool ExposeActions { get { return this.exposeActions; } set { this.exposeActions = value;} }
        /// <summary>
        /// This method returns an array of entity report actions for a row of the report. It returns an action when actions are exposed, the entity type is a platform entity and the row contains the entity's key column.
        /// </summary>
        public virtual EntityReportAction[] GetEntities(DataRow data)
        {
            if (this.ExposeActions && typeof(IPlatformEntity).IsAssignableFrom(typeof(T)))
            {
                string key = ORMEntityAttribute.Of(typeof(T)).GetKeyName(typeof(T));
                if (data.Table.Columns.Contains(key))
                {
                    return new EntityReportAction[]{
                        new EntityReportAction(){
                            // The as cast yields null when the key cell is not a string, for
                            // example DBNull, so the action then carries a null id.
                            EntityID = data[key] as string,
                            EntityTypeName = typeof(T).FullName,
                        },
                    };
                }
            }
            // Callers always get an array, never null. It is empty when actions are off, when T is
            // not a platform entity, or when the row lacks the key column.
            return new EntityReportAction[0];
        }
        /// <summary>
        /// This method returns the key field of the entity type.
        /// </summary>
        public virtual string[] GetKeyFields()
        {
            return new string[] { ORMEntityAttribute.Of(typeof(T)).GetKeyName(typeof(T)) };
        }
    }
}
