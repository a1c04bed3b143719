using Drawing = System.Drawing;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This class is used to create a custom toolbox.
    /// </summary>
    public interface IRuleStepFactory
    {
        /// <summary>
        /// This is the consistent name for the folder/category at the root of the toobox.
        /// </summary>
        abstract string[] GetRootCategories(string ruleId, DataDescription anchorData, string folderId);

        /// <summary>
        /// This returns a list of categories that are available within an existing category.
        /// </summary>
        /// <returns>A list of categories.</returns>
        abstract string[] GetSubCategories(string[] nodes, string ruleId, DataDescription anchorData, string folderId);

        /// <summary>
        /// This returns a list of steps that live within the specified category.
        /// </summary>
        /// <returns>A list of steps.</returns>
        abstract FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string ruleId, DataDescription anchorData, string folderId);

        /// <summary>
        /// This returns a newly created instance of the passed in step id.
        /// </summary>
        /// <param name="stepId">A step id.</param>
        /// <returns>An instance of a rule step.</returns>
        abstract IRuleStep CreateStep(string[] nodes, DataDescription anchorData, string stepId);

        /// <summary>
        /// By default a factory is offered for every rule. Override this to limit it, because the
        /// composite factory filters listings and searches with it.
        /// </summary>
        public virtual bool CanBeUsed(Rule rule)
        {
            return true;
        }
    }
}
