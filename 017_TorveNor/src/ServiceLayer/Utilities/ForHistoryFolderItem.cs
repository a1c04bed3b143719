/*
 * Report filter that limits import-history reports to the entries of one history folder. It
 * applies only to queries whose primary table is the ImportHistoryData table. Apply maps FolderId
 * to a component registration id through ElementRegistration rows and then adds an entity_id
 * condition.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.Data;

namespace TorveNor.ServiceLayer.Utilities
{
    [AutoRegisterReportElement("For History Folder Owned Item", new string[] { })]
    public class ForHistoryFolderItem : ReportFilterBase, IFolderAwareFilter
    {
        public ForHistoryFolderItem()
        {
       
        }

        [WritableValue]
        public string FolderId
        { 
            get;
            set;
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            return jSelect.PrimaryTable != null && jSelect.PrimaryTable.TableName == ORMEntityAttribute.GetTableNameFromTypeName(typeof(ImportHistoryData).Name);
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            if (statement != null && statement.PrimaryTable != null)
            {
                string name = string.Format("{0}.{1}", statement.PrimaryTable.AliasName, "entity_id");
                // Looks up the ElementRegistration rows whose history_folder_id equals FolderId.
                ElementRegistration[] elementRegistrationArray = (ElementRegistration[])new DynamicORM().Fetch(typeof(ElementRegistration), new WhereCondition[] { new FieldWhereCondition("history_folder_id", QueryMatchType.Equals, this.FolderId) }, false, false, false);
                if (elementRegistrationArray == null)
                {
                    return;
                }
                // With no rows the query is left unfiltered; with several rows, only the first
                // row's ComponentRegistrationId is used.
                if (elementRegistrationArray.Length != 0)
                {
                    statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(name, QueryMatchType.Equals, elementRegistrationArray[0].ComponentRegistrationId));
                }
            }
        }
    }
}
