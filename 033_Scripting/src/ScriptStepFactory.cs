/*
 * Offers stored scripts as flow steps in the toolbox under the fixed path Integration > Scripting.
 * Unlike the rule factory, it lists every cached script that compiles, without checking the
 * method's signature. Each step gets the id "SCRIPT:" plus the script id, and CreateStep turns
 * such an id back into a DefinedScriptStep bound to that script. Search and favorites return empty
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Reflection;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;

namespace Scripting
{
    public class ScriptStepFactory : BaseFlowEntityFactory
    {
        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new string[] {
                "Integration"
                };
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            // Only the Integration root has a child; every other path has no subcategories.
            if (nodes.Length == 1 && nodes[0] == "Integration")
                return new string[] {
                "Scripting"
                };
            else
                return new string[] { };
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // Steps appear only at the full two-node path; the single Integration node lists none.
            if (nodes.Length == 2 && nodes[0] == "Integration" && nodes[1] == "Scripting")
            {
                List<FlowStepToolboxInformation> result = new List<FlowStepToolboxInformation>();

                EntityCache<ScriptStorage> scriptCache = EntityCache<ScriptStorage>.GetCache();
                foreach (ScriptStorage script in scriptCache.AllEntities)
                {
                    Assembly asm = script.GetAssembly();
                    // Scripts that fail to compile are left out of the toolbox, though they still
                    // exist in the cache.
                    if (asm != null)
                    {
                        result.Add(new FlowStepToolboxInformation(script.EntityName, new string[] { "Integration", "Scripting" }, "SCRIPT:" + script.Id));
                    }
                }

                return result.ToArray();
            }
            else
            {
                return new FlowStepToolboxInformation[] { };
            }
        }

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            // A step id without the prefix yields null rather than a lookup.
            if (!stepId.StartsWith("SCRIPT:"))
                return null;

            EntityCache<ScriptStorage> scriptCache = EntityCache<ScriptStorage>.GetCache();
            // Example: step id "SCRIPT:7" matches the cached script with Id "7". If none is
            // cached, null is returned.
            ScriptStorage script = scriptCache.FindAll(s => "SCRIPT:" + s.Id == stepId).FirstOrDefault();
            if (script == null)
                return null;

            return new DefinedScriptStep(script);
        }

        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[] { };
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[] { };
        }
    }
}
