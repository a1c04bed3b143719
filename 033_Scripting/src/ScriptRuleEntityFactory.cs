/*
 * Offers stored scripts as rule steps in the rule toolbox. A script qualifies only when it
 * compiles and its first script-declared method returns bool and takes, as its first parameter,
 * the type described by the anchor data. GetRootCategories shows the "Scripting" category only if
 * some script qualifies, and GetStepsInformation lists each qualifying script under it with the id
 * "SCRIPT:" plus the script id. CreateStep maps such an id back to the cached script and wraps it
 * in a DefinedScriptRuleStep. Subcategories and search always return empty arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Reflection;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreRuleSteps;

namespace Scripting
{
    internal class ScriptRuleEntityFactory : IRuleStepFactory
    {
        public string[] GetRootCategories(string flowId, DataDescription anchorData, string folderId)
        {
            // The loop does not stop at the first match; found only records whether any script
            // passed.
            bool found = false;

            EntityCache<ScriptStorage> scriptCache = EntityCache<ScriptStorage>.GetCache();
            foreach (ScriptStorage script in scriptCache.AllEntities)
            {
                Assembly asm = script.GetAssembly();
                if (asm != null)
                {
                    Type methodType = asm.GetType("MethodNamespace.MethodClass");

                    MethodInfo method = methodType.GetMethods().Where(m => m.DeclaringType == methodType).FirstOrDefault();
                    // Example: if anchorData.Type.GetTypeName() yields "A.Order", a method "public
                    // bool Check(A.Order o)" qualifies. One returning void, or taking no
                    // parameters, does not.
                    if (method != null &&
                        method.ReturnType == typeof(bool) &&
                        method.GetParameters().Length > 0 &&
                        method.GetParameters()[0].ParameterType.FullName == anchorData.Type.GetTypeName())
                        found = true;
                }
            }

            if (!found)
                return new string[] { };

            return new string[] {
                "Scripting"
                };
        }

        public string[] GetSubCategories(string[] nodes, string flowId, DataDescription anchorData, string folderId)
        {
            return new string[] { };
        }

        public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, DataDescription anchorData, string folderId)
        {
            // Only the single-node path "Scripting" lists steps; any other path gets an empty
            // array.
            if (nodes.Length == 1 && nodes[0] == "Scripting")
            {
                List<FlowStepToolboxInformation> result = new List<FlowStepToolboxInformation>();

                EntityCache<ScriptStorage> scriptCache = EntityCache<ScriptStorage>.GetCache();
                foreach (ScriptStorage script in scriptCache.AllEntities)
                {
                    Assembly asm = script.GetAssembly();
                    if (asm != null)
                    {
                        Type methodType = asm.GetType("MethodNamespace.MethodClass");

                        MethodInfo method = methodType.GetMethods().Where(m => m.DeclaringType == methodType).FirstOrDefault();
                        // This is the same filter as in GetRootCategories, so the listed scripts
                        // match the test that made the category appear.
                        if (method != null &&
                            method.ReturnType == typeof(bool) &&
                            method.GetParameters().Length > 0 &&
                            method.GetParameters()[0].ParameterType.FullName == anchorData.Type.GetTypeName())
                            result.Add(new FlowStepToolboxInformation(script.EntityName, new string[] { "Scripting" }, "SCRIPT:" + script.Id));
                    }
                }

                return result.ToArray();
            }
            else
            {
                return new FlowStepToolboxInformation[] { };
            }
        }

        public IRuleStep CreateStep(string[] nodes, DataDescription anchorData, string stepId)
        {
            // Ids without the prefix did not come from this factory and yield null.
            if (!stepId.StartsWith("SCRIPT:"))
                return null;

            EntityCache<ScriptStorage> scriptCache = EntityCache<ScriptStorage>.GetCache();
            // Matches by rebuilding each script's step id. For example, Id "42" gives "SCRIPT:42".
            // A step id whose script is no longer cached yields null.
            ScriptStorage script = scriptCache.FindAll(s => "SCRIPT:" + s.Id == stepId).FirstOrDefault();
            if (script == null)
                return null;

            // The rule step keeps only the script's id and looks the script up again whenever it
            // needs it.
            return new DefinedScriptRuleStep(script);
        }

        public FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[] { };
        }
    }
}
