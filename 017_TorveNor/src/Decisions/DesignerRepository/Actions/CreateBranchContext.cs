/*
 * Backs the form for creating a new branch of a repository module. The user picks a source branch
 * from a dropdown and types a new name. GetValidationIssues rejects a name the module already has,
 * and Create sends module, source branch and new name to the designer repository service.
 * ModuleBaseContext supplies the module name, either through the folder-id constructor or, in
 * CreateBranchFromBranch, by looking up the branch's parent folder. CreateBranchFromBranch also
 * presets the source branch and hides its editor, so only the new name is asked for.
 */
using System.Collections.Generic;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository.Actions
{
    [ValidationRules]
    public class CreateBranchContext : ModuleBaseContext, IValidationSource
    {
        private string _newBranchName;

        public CreateBranchContext()
        {
                
        }
        public CreateBranchContext(string moduleFolderId) : base(moduleFolderId)
        {
        }
        /// <summary>
        /// Re-declared only to attach the create-branch editor, a required dropdown filled from the
        /// Branches list; the value is still stored in the base class.
        /// </summary>
        [PropertyClassification(new []{"Create branch"}, "From Branch", 0)]
        [SelectStringEditor("Branches", SelectStringEditorType.DropdownList,true)]
        [RequiredProperty("From Branch is Required Field")]
        public override string BranchName
        {
            get { return base.BranchName; }
            set { base.BranchName = value; }
        }

        [PropertyClassification(new[] {"Create branch"}, "Branch Name", 1)]
        [RequiredProperty("Branch Name is Required Field")]
        public string NewBranchName
        {
            get { return _newBranchName; }
            set
            {
                // Skipping equal values means PropertyChanged fires only on a real change.
                if (_newBranchName == value)
                    return;

                _newBranchName = value;

                OnPropertyChanged(nameof(NewBranchName));
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            // An empty name is left to the RequiredProperty rule, and no repository lookup is made
            // for it.
            if (string.IsNullOrEmpty(NewBranchName))
                return issues.ToArray();

            // A clash with an existing branch of the same module is a fatal issue, bound to
            // NewBranchName so it shows on that field.
            if (RepositoryHelper.BranchExistsInModule(ModuleName, NewBranchName,ServiceRepositoryConstants.ROOT_FOLDER_ID))
            {
                string issue = $"Branch with name {NewBranchName} already exists in module {ModuleName}";
                issues.Add(new ValidationIssue(this,issue,issue,BreakLevel.Fatal,nameof(NewBranchName)));
            }
            return issues.ToArray();
        }

        public void Create()
        {
            // BranchName is the branch to copy from and NewBranchName the branch to create.
            BaseDesignerRepositoryService.Instance.CreateBranch(UserContextHolder.GetCurrent(), RepositoryHelper.GetServerSessionInfo(), ModuleName, BranchName, NewBranchName);
        }
    }
    public class CreateBranchFromBranch : CreateBranchContext
    {
        public CreateBranchFromBranch(RepositoryBranch branch)
        {          
            
            // The branch is a folder whose parent folder is the module, and the module name is
            // taken from that parent's EntityName.
            var moduleFolder = branch.GetEntity<Folder>().EntityFolderID;
            var header = FolderService.Instance.GetEntityByID(UserContextHolder.GetCurrent(),moduleFolder);
            this.moduleName = header.EntityName;
            base.BranchName = branch.GetEntity<Folder>().EntityName;
        }
        /// <summary>
        /// Hidden because the constructor has already set the source branch.
        /// </summary>
        [PropertyHidden]
        public override string BranchName
        {
            get { return base.BranchName; }
            set { base.BranchName = value; }
        }
    }
}
