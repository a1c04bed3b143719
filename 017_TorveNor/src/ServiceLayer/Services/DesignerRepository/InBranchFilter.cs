/*
 * Report filter that limits repository check-in, resource and checkout-history queries to a single
 * branch folder. FolderId is the folder the filter is applied in. If that folder is a branch it is
 * used directly; otherwise its child branch named "Trunk" is used. The resolved id is cached on
 * the instance and compared with entity_folder_id.
 */
using Decisions.DesignerRepository;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DesignerRepository
{
    using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;

    [AutoRegisterReportElement("For Current Branch", "Infrastructure/Designer Repository")]
    [Writable]
    public class InBranchFilter : EntityFilterBase, IFolderAwareFilter
    {
        public string FolderId { get; set; }
        private string branchFolderId = null;

        /// <summary>
        /// Only a non-empty result is cached. When the folder is missing or has no Trunk branch,
        /// the result is null and the lookup repeats on the next call.
        /// </summary>
        private string GetBranchFolderId()
        {
            if (!string.IsNullOrEmpty(branchFolderId))
            {
                return branchFolderId;
            }

            Data.ORMapper.ORM<Folder> orm = new Data.ORMapper.ORM<Folder>();
            Folder branchFolder = orm.Fetch(FolderId);
            if (branchFolder == null)
            {
                return null;
            }
            if (branchFolder.GetExtensionType() == typeof(RepositoryBranch))
            {
                branchFolderId = FolderId;
            }
            else
            {
                var trunkBranch = branchFolder.GetEntitiesOfTypeWithExtension<Folder,RepositoryBranch>().FirstOrDefault(br => br.EntityName == "Trunk");
                if (trunkBranch != null)
                {
                    branchFolderId = trunkBranch.FolderID;
                }                
            }            
            return branchFolderId;
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // Nothing is added when the statement has no current table.
            if(GetCurrentTableName(statement) == null) {
                return;
            }            
            // When no branch can be resolved, no condition is added, so the query is left
            // unrestricted.
            if (!string.IsNullOrEmpty(GetBranchFolderId()))
            {
                statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(getFullFieldName(statement, this.OnField), QueryMatchType.Equals, GetBranchFolderId())
                {
                    FieldConverter = new KeyFieldConverter()
                });
            }
        }

        protected override string OnField
        {
            get { return "entity_folder_id"; }
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {            
            // The filter applies when any of the three repository tables is part of the query.
            return jSelect.TableExists("repository_checkin") || jSelect.TableExists("repository_resource") || jSelect.TableExists("repository_checkout_history");
        }

        public override string ToString()
        {
            return "For Current Branch";
        }

    }
}
