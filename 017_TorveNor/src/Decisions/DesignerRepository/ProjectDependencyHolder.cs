/*
 * Wraps an array of ProjectDependency as one writable object; the parameterless constructor leaves
 * the array null.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace Decisions.DesignerRepository
{
    [Writable]
    public class ProjectDependencyHolder
    {
        public ProjectDependencyHolder() { }
        public ProjectDependencyHolder(ProjectDependency[] projectDependencies)
        {
            this.ProjectDependencies = projectDependencies;
        }

        [WritableValue]
        public ProjectDependency[] ProjectDependencies { get; set; }

    }
}
