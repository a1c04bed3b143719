/*
 * Collects a name for a new project module, checks that the name isn't already in the repository,
 * and creates it. The typed name is joined to an optional parent module name to form a dotted full
 * name. Both the duplicate check and Create use that same full name, so they always target the
 * same module. ModuleName raises PropertyChanged only when its value actually changes. Validation
 * reports nothing for an empty name and leaves that case to the RequiredProperty attribute.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Decisions.DesignerRepository.Actions;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository.Actions
{
    [ValidationRules]
    public class CreateModuleContext : INotifyPropertyChanged, IValidationSource
    {
        private string parentFolderId;
        private string parentModuleName;
        private string moduleName;

        /// <summary>
        /// Without a parent, the module goes under the root folder and parentModuleName stays null,
        /// so RealModuleName equals ModuleName.
        /// </summary>
        public CreateModuleContext()
        {
            parentFolderId = ServiceRepositoryConstants.ROOT_FOLDER_ID;
        }
        public CreateModuleContext(string parentFolderId, string parentModuleName)
        {
            this.parentFolderId = parentFolderId;
            this.parentModuleName = parentModuleName;
        }

        [PropertyClassification(new string [] { "Create Project"}, "Project Name", 1)]
        [RequiredProperty("Project Name is Required Field")]
        public string ModuleName
        {
            get { return moduleName; }
            set
            {
                if (moduleName == value)
                    return;
                moduleName = value;
                OnPropertyChanged("ModuleName");
            }
        }

        private string RealModuleName
        {
            // Example: parent "Sales" and name "Orders" give "Sales.Orders"; a null or empty
            // parent gives just "Orders".
            get { return string.IsNullOrEmpty(parentModuleName) ? ModuleName : string.Join(".", parentModuleName, ModuleName); }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // An empty name returns an empty array without querying the repository.
            if (string.IsNullOrEmpty(ModuleName))
            {
                return issues.ToArray();
            }
            if(RepositoryHelper.ModuleExistsInRepository(RealModuleName, parentFolderId))
            {
                string msg = $"Project with name {RealModuleName} already exists in repository";
                // The issue is fatal and tied to ModuleName, so it is reported against that
                // property.
                issues.Add(new ValidationIssue(this, msg, msg, BreakLevel.Fatal, nameof(ModuleName)));
            }
            
            return issues.ToArray();
        }

        public void Create()
        {
            // Create does not call GetValidationIssues itself, so the duplicate check runs only
            // when validation is run before this call.
            BaseDesignerRepositoryService.Instance.CreateModule(UserContextHolder.GetCurrent(), RepositoryHelper.GetServerSessionInfo(), RealModuleName);
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
