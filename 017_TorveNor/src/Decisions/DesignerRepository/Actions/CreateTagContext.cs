/*
 * Holds the input for tagging one branch of a repository module with a name and a state, and
 * Create sends it to the designer repository service. The constructor resolves module and branch
 * once, from the branch's folder and its parent module folder, so the tag always targets the
 * branch the context was built from. Name and State raise PropertyChanged for the editor.
 * GetValidationIssues adds a fatal issue while State is Unknown.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;

namespace Decisions.DesignerRepository.Actions
{
    [ValidationRules]
    public class CreateTagContext : INotifyPropertyChanged, IValidationSource
    {
        private string name;
        private RepositoryState state;
        /// <summary>
        /// Set only in the constructor; Create passes them on unchanged.
        /// </summary>
        readonly string _branchName;
        readonly string _moduleName;

        public CreateTagContext(RepositoryBranch branch)
        {
            var moduleFolder = branch.GetEntity<TorveNor.ServiceLayer.Services.Folder.Folder>().EntityFolderID;
            Folder parentFolder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), moduleFolder);


            // The module name comes from the parent folder's RepositoryModule extension data, not
            // from the folder's own name.
            this._moduleName = parentFolder.GetExtensionData<RepositoryModule>().ModuleName;
            this._branchName = branch.GetEntity<TorveNor.ServiceLayer.Services.Folder.Folder>().EntityName;
        }

        [PropertyClassification(new []{"Tag Project"}, "Name", 0)]
        [RequiredProperty("Name is Required Field")]
        public string Name
        {
            get { return name; }
            set
            {
                if (name == value)
                    return;

                name = value;

                OnPropertyChanged(nameof(Name));
            }
        }

        [PropertyClassification(new[] { "Tag Project" }, "State", 1)]
        [RequiredProperty("State is Required Field")]
        public RepositoryState State
        {
            get { return state; }
            set
            {
                // Equal values return early, so PropertyChanged is raised only for an actual
                // change of state.
                if (state == value)
                    return;

                state = value;

                OnPropertyChanged(nameof(State));
            }
        }

        public void Create()
        {
            // Arguments go in this order: module, branch, then the chosen State and the tag Name.
            BaseDesignerRepositoryService.Instance.TagModule(UserContextHolder.GetCurrent(), RepositoryHelper.GetServerSessionInfo(), _moduleName, _branchName, State,Name);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // Only the state is checked here, and Name relies on its RequiredProperty attribute.
            // The issue is bound to the State property so the editor can mark that field.
            if (this.State == RepositoryState.Unknown)
            {
                issues.Add(new ValidationIssue(this, "State for Tag is not specified","", BreakLevel.Fatal, "State"));
            }
    

            return issues.ToArray();
        }
    }
}
