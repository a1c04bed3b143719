/*
 * A serializable, editable reference to another repository project by name, whose editor offers a
 * dropdown filled from AllProjects.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.Linq;
using System.Runtime.Serialization;

namespace Decisions.DesignerRepository
{
    [Writable]
    [DataContract]
    public class ProjectDependency
    {
        [PropertyClassification(new[] { "Project" }, "Project Name", 0)]
        [WritableValue(), DataMember()]
        [SelectStringEditor("AllProjects", true, SelectStringEditorType.DropdownList, true)]
        public string ProjectName { get; set; }


        [PropertyHidden]
        public string[] AllProjects
        {
            get 
            {
                // Lists every cached module name in sorted order; a name appears twice if two
                // modules share it.
                return EntityCache<RepositoryModule>.GetCache().AllEntities.Select(m => m.ModuleName).OrderBy(m => m).ToArray();
            }
        }

        public override string ToString()
        {
            // Returns null when no project has been chosen.
            return this.ProjectName;
        }
    }
}
