/*
 * Looks up a single entity of type T through its link row in the flow_tracking_folder_data table,
 * keyed by flow run id, top flow tracking id or folder entity id. Each method builds the same
 * select over all of T's columns and inner-joins the link table where its flow_tracking_ex_id
 * equals the entity's id. It then adds one equality filter on a link column and hands the
 * statement to the inherited orm. Only the first matching row comes back, or null when none
 * matches.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Data.Messaging;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.ServiceLayer
{
    public class FlowDataEntitySteps<T> : SimpleDatabaseEntitySteps<T> where T : BaseORMEntity
    {
        [ExcludeMethodAsDefault]
        public T FetchByUniqueProcessId(string processId)
        {
            // The table name comes from T's ORM entity attribute, so T must carry one; AllFields
            // selects every column of that table.
            CompositeSelectStatement relSQL = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition(ORMEntityAttribute.Of(typeof(T)).GetTableName(typeof(T))) { AllFields = true });

            // The inner join drops any entity without a link row, so an entity with no flow
            // tracking data is never found; the KeyFieldConverter is set on the equality between
            // the link column and the entity id.
            CompositeSelectStatement.JoinDefinition jd = new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin,
                new CompositeSelectStatement.TableDefinition("flow_tracking_folder_data"),
                new AndWhereSet(new FieldToFieldWhereCondition(string.Format("{0}.{1}", "flow_tracking_folder_data", "flow_tracking_ex_id"),
                                                    string.Format("{0}.{1}", ORMEntityAttribute.Of(typeof(T)).GetTableName(typeof(T)), "id"),
                                                    QueryMatchType.Equals) { FieldConverter = new KeyFieldConverter() })
                );
            relSQL.JoinList.Add(jd);

            // processId is compared exactly as given, and the column is qualified with the link
            // table name because the join brings two tables into scope.
            relSQL.WhereConditions.WhereConditions.Add(new FieldWhereCondition(
                                                           "flow_tracking_folder_data.flow_run_id",
                                                           QueryMatchType.Equals,
                                                           processId));

            // When several link rows match, the join yields several entities and all but the first
            // are dropped; the as cast gives null instead of throwing if the result is not a T.
            return orm.Fetch(typeof(T), relSQL).FirstOrDefault() as T;
        }

        [ExcludeMethodAsDefault]
        public T FetchByProcessTrackingId(string trackingId)
        {
            //Create a query that joins the flow tracking data with the entity table
            CompositeSelectStatement relSQL = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition(ORMEntityAttribute.Of(typeof(T)).GetTableName(typeof(T))) { AllFields = true });

            CompositeSelectStatement.JoinDefinition jd = new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin,
                new CompositeSelectStatement.TableDefinition("flow_tracking_folder_data"),
                new AndWhereSet(new FieldToFieldWhereCondition(string.Format("{0}.{1}", "flow_tracking_folder_data", "flow_tracking_ex_id"),
                                                    string.Format("{0}.{1}", ORMEntityAttribute.Of(typeof(T)).GetTableName(typeof(T)), "id"),
                                                    QueryMatchType.Equals) { FieldConverter = new KeyFieldConverter() })
                );
            relSQL.JoinList.Add(jd);

            //Set the where condition to be the top tracking id
            relSQL.WhereConditions.WhereConditions.Add(new FieldWhereCondition(
                                                           "flow_tracking_folder_data.flow_tracking_id",
                                                           QueryMatchType.Equals,
                                                           FlowEngine.GetTopFlowTrackingId(trackingId)));

            return orm.Fetch(typeof(T), relSQL).FirstOrDefault() as T;
        }

        [ExcludeMethodAsDefault]
        public T FetchByProcessFolderId(string folderId)
        {
            CompositeSelectStatement relSQL = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition(ORMEntityAttribute.Of(typeof(T)).GetTableName(typeof(T))) { AllFields = true });

            CompositeSelectStatement.JoinDefinition jd = new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin,
                new CompositeSelectStatement.TableDefinition("flow_tracking_folder_data"),
                new AndWhereSet(new FieldToFieldWhereCondition(string.Format("{0}.{1}", "flow_tracking_folder_data", "flow_tracking_ex_id"),
                                                    string.Format("{0}.{1}", ORMEntityAttribute.Of(typeof(T)).GetTableName(typeof(T)), "id"),
                                                    QueryMatchType.Equals) { FieldConverter = new KeyFieldConverter() })
                );
            relSQL.JoinList.Add(jd);

            // folderId is matched against the link row's entity_id column, not against the id of
            // T's table.
            relSQL.WhereConditions.WhereConditions.Add(new FieldWhereCondition(
                                                           "flow_tracking_folder_data.entity_id",
                                                           QueryMatchType.Equals,
                                                           folderId));

            return orm.Fetch(typeof(T), relSQL).FirstOrDefault() as T;
        }
    }
}
