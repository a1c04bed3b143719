/*
 * Merges several rule step factories into one toolbox source. Factories are registered with
 * AddFactory. Each toolbox query first keeps only the factories that accept the rule named by
 * ruleId, then asks each of them in turn and joins their answers. Category lists keep first-seen
 * order and drop empty or duplicate names, while step lists keep every non-null entry. Search only
 * asks factories that also implement ISearchableRuleStepFactory. CreateStep skips the rule filter
 * and returns the first non-null step from the factories in registration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drawing = System.Drawing;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    public sealed class CompositeRuleStepFactory : IRuleStepFactory, ISearchableRuleStepFactory
    {
        /// <summary>
        /// Registration order matters here: it fixes the order of merged results and decides which
        /// factory wins in CreateStep.
        /// </summary>
        private List<IRuleStepFactory> factories;
        
        internal CompositeRuleStepFactory()
        {
            this.factories = new List<IRuleStepFactory>();
        }

        internal void AddFactory(IRuleStepFactory factory)
        {
            this.factories.Add(factory);
        }

        /// <summary>
        /// Loads the rule and keeps the factories whose CanBeUsed accepts it. An unknown rule
        /// yields no factories, so every query on it returns an empty array. The Where is lazy, so
        /// CanBeUsed runs while the caller loops. A null or empty ruleId throws before anything is
        /// loaded.
        /// </summary>
        private IEnumerable<IRuleStepFactory> GetFactoriesForRule(string ruleId)
        {
            if (string.IsNullOrEmpty(ruleId))
            {
                throw new ArgumentNullException(nameof(ruleId));
            }
            var rule = RuleEngine.LoadRuleByID(ruleId, false, true, false);

            return rule == null 
                ? new List<IRuleStepFactory>() 
                : (factories?.Where(f => f.CanBeUsed(rule)) ?? new List<IRuleStepFactory>());
        }

        public string[] GetRootCategories(string ruleId, DataDescription anchorData, string folderId)
        {
            List<string> cats = new List<string>();

            // Example: if one factory returns ["Common"] and the next returns ["Custom", "Common",
            // ""], the result is ["Common", "Custom"].
            foreach (var factory in GetFactoriesForRule(ruleId))
            {
                string[] c = factory.GetRootCategories(ruleId, anchorData, folderId);
                if (c != null && c.Length > 0) 
                {
                    for (int i = 0; i < c.Length; i++)
                    {
                        string cat = c[i];
                        if (!string.IsNullOrEmpty(cat) && !cats.Contains(cat)) 
                        {
                            cats.Add(cat);
                        }
                    }
                }
            }
            return cats.ToArray();
        }

        public string[] GetSubCategories(string[] nodes, string ruleId, DataDescription anchorData, string folderId)
        {
            // A null or empty path means the toolbox root, so this answers with the root
            // categories instead of asking the factories for children.
            if (nodes == null || nodes.Length == 0)
            {
                return this.GetRootCategories(ruleId, anchorData, folderId);
            }
            else
            {
                List<string> cats = new List<string>();

                foreach (var factory in GetFactoriesForRule(ruleId))
                {
                    string[] c = factory.GetSubCategories(nodes, ruleId, anchorData, folderId);
                    if (c != null && c.Length > 0)
                    {
                        for (int i = 0; i < c.Length; i++)
                        {
                            string cat = c[i];
                            if (!string.IsNullOrEmpty(cat) && !cats.Contains(cat))
                            {
                                cats.Add(cat);
                            }
                        }
                    }
                }
                return cats.ToArray();
            }
        }

        public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string ruleId, DataDescription anchorData, string folderId)
        {
            List<FlowStepToolboxInformation> c = new List<FlowStepToolboxInformation>();
            // Unlike the category methods, entries are not deduplicated. If two factories return
            // the same step, both appear; only null entries are dropped.
            foreach (var factory in GetFactoriesForRule(ruleId))
            {
                FlowStepToolboxInformation[] stepsInformation = factory.GetStepsInformation(nodes, ruleId, anchorData, folderId);
                if (stepsInformation != null && stepsInformation.Length > 0)
                {
                    for (int i = 0; i < stepsInformation.Length; i++)
                    {
                        FlowStepToolboxInformation step = stepsInformation[i];
                        if (step != null)
                        {
                            c.Add(step);
                        }
                    }
                }
            }
            return c.ToArray();
        }

        /// <summary>
        /// A factory signals that a step is not its own by returning null, so the loop moves on
        /// until one builds the step. When none does, the result is null.
        /// </summary>
        public IRuleStep CreateStep(string[] nodes, DataDescription anchorData, string stepId)
        {
            foreach (IRuleStepFactory factory in factories)
            {
                IRuleStep step = factory.CreateStep(nodes, anchorData, stepId);

                if (step != null)
                {
                    return step;
                }
            }

            return null;
        }

        public FlowStepToolboxInformation[] SearchStepsInformation(string ruleId, DataDescription data, string folderId, string searchString)
        {
            List<FlowStepToolboxInformation> c = new List<FlowStepToolboxInformation>();
            foreach (var factory in GetFactoriesForRule(ruleId))
            {
                // A null search result from a factory counts as no matches.
                if (factory is ISearchableRuleStepFactory)
                {
                    c.AddRange((factory as ISearchableRuleStepFactory).SearchStepsInformation(ruleId, data, folderId, searchString) ?? new FlowStepToolboxInformation[0]);
                }
            }
            return c.ToArray();
        }
    }

}
