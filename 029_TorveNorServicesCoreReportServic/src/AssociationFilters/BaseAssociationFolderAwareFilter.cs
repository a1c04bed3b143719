/*
 * Provides folder-aware filters for association reports that keep only associations tied to the
 * current folder. The abstract base accepts only statements rooted at the association table. When
 * given a folder id, it adds an equality condition between that id and the column named by
 * FieldNameToMatchToCurrentFolderId. The two subclasses pick either the target id column or the
 * source id column.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.ReportFilters;
using TorveNor.Design.Report.ReportFilters.Common;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.ServiceLayer;
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;


namespace TorveNor.Services.Core.ReportService.AssociationFilters
{
    [Writable]
    public abstract class BaseAssociationFolderAwareFilter : FilterAwareFolder
    {
        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            // Compares the primary table's name, not its alias, with the name that
            // AssociationDataSource publishes. A statement with no primary table is rejected.
            return jSelect.PrimaryTable != null && jSelect.PrimaryTable.TableName == AssociationDataSource.ASSOCIATION_TABLE_NAME;
        }
        protected override void UpdateStatementForFolder(CompositeSelectStatement statement, String folderId)
        {
            // The condition is field = folderId, so an association passes only when the id on the
            // chosen end equals the folder id.
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(FieldNameToMatchToCurrentFolderId, QueryMatchType.Equals, folderId));
        }
        public abstract string FieldNameToMatchToCurrentFolderId { get; }
        public override string ToString()
        {
            
            return "Association From Current Folder";
        }
    }
 

        [Writable]
        public class AssociationToCurrentFolder : BaseAssociationFolderAwareFilter
        {
            public override string FieldNameToMatchToCurrentFolderId
            {
                get
                {
                    // Matches the folder id against the target end of the association.
                    return "association_to_id";
                }
            }

            public override string ToString()
            {
                return "Association To Current Folder";
            }
        }
    
        [Writable]
        public class AssociationFromCurrentFolder : BaseAssociationFolderAwareFilter
        {
            public override string FieldNameToMatchToCurrentFolderId
            {
                get
                {
                    // Matches the folder id against the source end of the association.
                    return "association_from_id";
                }
            }
            public override string ToString()
            {
                return "Association From Current Folder";
            }
        }   

}
