/*
 * Merges a fixed list of rule step factories behind one IRuleStepFactory for rule import. Category
 * and step-information queries concatenate each factory's results in list order and treat a null
 * result as empty. Category names are de-duplicated; step information is not. CreateStep asks the
 * factories in order and returns the first non-null step, so list order decides which factory wins
 * when several can build the same step. Search consults only the factories that also implement
 * ISearchableRuleStepFactory.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.RuleStepFactories;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ProjectConversion.RuleImport
{
    /// <summary>
    /// This is a special step factory that creates steps during rule import
    /// This class for use by the rule import 
    /// This is to avoid side effects of the built-in Rule step factory
    /// </summary>
    public sealed class RuleImportStepFactory : IRuleStepFactory, ISearchableRuleStepFactory
    {
        private readonly List<IRuleStepFactory> searchableFactories;

        internal RuleImportStepFactory()
        {
            searchableFactories = new()
            {
                new EqualsRuleStepFactory(),
                new EvaluateRuleStepFactory(),
                new ListsRuleStepFactory(),
                new ExistsRuleStepFactory(),
                new RegisteredRuleStepFactory(FolderService.Instance.GetSystemFolderID(new SystemUserContext(), TorveNor.ServiceLayer.Services.Folder.SystemFolder.Components)),
                new RuleEngineExtensionsFactory(),
                new ListRuleStepFactory()
            };
        }

        /// <summary>
        /// The categories of all factories, each name once, in factory order.
        /// </summary>
        public string[] GetRootCategories(string ruleId, DataDescription anchorData, string folderId)
        {
            return searchableFactories.SelectMany(f => f.GetRootCategories(ruleId, anchorData, folderId) ?? new string[0]).Distinct().ToArray();
        }

        public string[] GetSubCategories(string[] nodes, string ruleId, DataDescription anchorData, string folderId)
        {
            return searchableFactories.SelectMany(f => f.GetSubCategories(nodes, ruleId, anchorData, folderId) ?? new string[0]).Distinct().ToArray();
        }

        public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string ruleId, DataDescription anchorData, string folderId)
        {
            return searchableFactories.SelectMany(f => f.GetStepsInformation(nodes, ruleId, anchorData, folderId) ?? new FlowStepToolboxInformation[0]).ToArray();
        }

        public IRuleStep? CreateStep(string?[]? nodes, DataDescription? anchorData, string stepId)
        {
            foreach (var factory in searchableFactories)
            {
                var step = factory.CreateStep(nodes, anchorData, stepId);
                if (step != null)
                {
                    return step;
                }
            }

            // Null when no factory builds a step for these nodes.
            return null;
        }

        public FlowStepToolboxInformation[]? SearchStepsInformation(string ruleId, DataDescription? data, string folderId, string searchString)
        {
            List<FlowStepToolboxInformation> steps = new();
            
            foreach (var factory in searchableFactories)
            {
                if (factory is ISearchableRuleStepFactory ruleStepFactory)
                {
                    steps.AddRange(ruleStepFactory.SearchStepsInformation(ruleId, data, folderId, searchString) ?? new FlowStepToolboxInformation[0]);
                }
            }
            
            // Returns an empty array, never null, when no factory finds anything.
            return steps.ToArray();
        }
    }
}
