/*
 * Report data source over AuditEntity rows that can be narrowed to a single entity. The hidden
 * EntityIdEquals filter is set directly or from a data pair whose name comes from GetFilterKey;
 * GetParamsForEntityId builds such a pair. Apply then adds an OR condition matching that id either
 * as the audited entity or as its folder. Runtime filter behaviour is switched off after each
 * read.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.AuditService.Default
{
    [AutoRegisterReportElement("Audited Entities", "Infrastructure")]
    [Writable]
    public class DefaultAuditListenerDataSource
        : BaseORMReportSource<AuditEntity>
        , TorveNor.Design.Report.IProcessFilterValues
    {
        #region Setting Fields ORMIgnore

        [PropertyClassification(new string[] { "Filter" }, "Entity Id Equals", 0)]
        [PropertyHidden]
        public string EntityIdEquals { get; set; } = null;

        #endregion

        #region Overrides

        /// <summary>
        /// Must equal the property name EntityIdEquals, since GetFilterKey builds the data pair
        /// name from this constant.
        /// </summary>
        internal const string ENTITY_ID_EQUALS_PROPERTY = "EntityIdEquals";
        public override void Apply(CompositeSelectStatement statement)
        {
            base.Apply(statement);

            // Example: "abc" adds (entity_id = abc OR entity_folder_id = abc), with both columns
            // qualified by the audit table name, alongside the base conditions. A null or empty
            // value adds nothing.
            if(!string.IsNullOrEmpty(EntityIdEquals))
            {
                Type entityTypeForStatementWhereCondition = typeof(AuditEntity);
                var tableName = ORMEntityAttribute.Of(entityTypeForStatementWhereCondition)
                                                  .GetTableName(entityTypeForStatementWhereCondition);
                statement.WhereConditions.WhereConditions.Add(
                    new OrWhereSet(
                        new FieldWhereCondition($"{tableName}.entity_id", QueryMatchType.Equals, EntityIdEquals),
                        new FieldWhereCondition($"{tableName}.entity_folder_id", QueryMatchType.Equals, EntityIdEquals)
                    ));
            }
        }

        public override void ReadComplete()
        {
            base.ReadComplete();

            // We don't want system administrators to be able to change what data is in their audit listener. Removing runtime behavior.
            RuntimeBehavior = RuntimeFilterBehavior.None;
        }
        #endregion

        #region UI Override
        /// <summary>
        /// Yields "DefaultAuditListenerDataSource.EntityIdEquals", the name shared by
        /// GetParamsForEntityId and ProcessFilterValues.
        /// </summary>
        public static string GetFilterKey() =>
            typeof(DefaultAuditListenerDataSource).Name + "." + ENTITY_ID_EQUALS_PROPERTY;

        public static DataPair GetParamsForEntityId(string entityId)
        {
            DataPair dp = new DataPair();

            dp.Name = GetFilterKey();
            dp.OutputValue = entityId;

            return dp;
        }
        /// <summary>
        /// Takes the first pair with the filter key. A non-string OutputValue sets the filter to
        /// null, and no matching pair leaves it unchanged; a null array makes FirstOrDefault throw.
        /// </summary>
        public void ProcessFilterValues(DataPair[] dps)
        {
            DataPair dp = dps.FirstOrDefault(d => d.Name == GetFilterKey());

            if (dp != null)
            {
                EntityIdEquals = dp.OutputValue as string;
            }
        }
        #endregion
    }

}
