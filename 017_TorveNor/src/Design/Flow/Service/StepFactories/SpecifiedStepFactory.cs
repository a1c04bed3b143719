/*
 * Exposes the methods of one target object as toolbox steps under a single category named at
 * construction. The constructor registers the instance with the root toolbox factory, so creating
 * one makes the category appear. Step ids join the target's type name, the method name and a
 * parameter string with slashes. CreateStep splits such an id back into a SpecifiedStep.
 */
#region

using System.Collections.Generic;
using System.Reflection;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

#endregion

namespace TorveNor.Design.Flow.Service.StepFactories
{
    internal class SpecifiedStepFactory : BaseFlowEntityFactory
    {
        private readonly string _categoryName;
        internal object target;

        public SpecifiedStepFactory(object target, string categoryName)
        {
            this.target = target;
            this._categoryName = categoryName;
            FlowEditService.GetRootToolboxFactory().AddFactory(this);
        }

        #region implemented abstract members of BaseFlowEntityFactory

        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new[] {_categoryName};
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            return new string[0];
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId,
            string folderId)
        {
            // Steps are listed only when the nodes consist of exactly the one category name.
            if (nodes != null && nodes.Length == 1 && nodes[0] == _categoryName)
            {
                // The methods come from ConfigurationStorageService.GetAvailableMethods for the
                // target's runtime type.
                MethodInfo[] methods = ConfigurationStorageService.GetAvailableMethods(target.GetType());

                List<FlowStepToolboxInformation> list = new List<FlowStepToolboxInformation>();
                foreach (MethodInfo info in methods)
                {
                    // For a method Add on type Ns.Calc, the id is "Ns.Calc/Add/" followed by
                    // InvokeMethodStep.GetParmString for that method.
                    list.Add(new FlowStepToolboxInformation(info.Name, nodes,
                        target.GetType().FullName + "/" + info.Name + "/" + InvokeMethodStep.GetParmString(info)));
                }

                return list.ToArray();
            }

            return new FlowStepToolboxInformation[0];
        }

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            if (!string.IsNullOrEmpty(stepId))
            {
                string[] parts = stepId.Split('/');
                // Only ids that split into exactly three parts are accepted, so a slash inside any
                // part makes the method return null. Neither nodes nor target is used here.
                if (parts.Length != 3)
                {
                    return null;
                }

                return new SpecifiedStep(parts[0], parts[1], parts[2]);
            }

            return null;
        }

        /// <summary>
        /// Search and favorites return empty arrays, so these steps show only when the category is
        /// browsed.
        /// </summary>
        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString,
            int maxRecords)
        {
            return new FlowStepToolboxInformation[0];
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        #endregion
    }
}
