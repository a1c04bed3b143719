/*
 * Defines the Active Users report source over stored sessions. It adds an email address column and
 * keeps only sessions updated recently. ReportFields and Apply depend on each other: the
 * EmailAddress field that ReportFields lists is filled only by the entity_account join that Apply
 * adds.
 */
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Data;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Report.Service;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Session
{
    [AutoRegisterReportElement("Active Users", "Infrastructure")]
    public class ActiveUsersReportDataSource : BaseORMReportSource<SessionDataStorage>
    {
        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> fields = new List<ReportFieldData>(base.ReportFields);
                fields.Add(new ReportFieldData("entity_account", "EmailAddress", "Email Address", typeof(string)));


                return fields.ToArray();
            }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            base.Apply(statement);
            CompositeSelectStatement.TableDefinition entityAccountTable = new CompositeSelectStatement.TableDefinition("entity_account");
            entityAccountTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("email_address", "EmailAddress", false));

            // A session counts as active for 10 minutes after its last update, so a session
            // updated 9 minutes ago is listed and one updated 11 minutes ago is not.
            DateTime checkTime = DateUtilities.FastNow().Subtract(TimeSpan.FromMinutes(10));

            // This is an inner join, so a session whose account_id has no matching entity_account
            // row is left out of the report instead of appearing with an empty email.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, entityAccountTable,
                new AndWhereSet(new WhereCondition[]
                {
                    new FieldToFieldWhereCondition("entity_account_session.account_id", "entity_account.account_id", QueryMatchType.Equals),
                    new FieldWhereCondition("last_update_date", QueryMatchType.GreaterThan, checkTime)
                })));
        }
    } 
}
