/*
 * Wraps a stored script as a rule step. It keeps only the script's id, resolves the ScriptStorage
 * from the entity cache when it is needed, and passes the script's compiled method to the
 * InvokeMethodRuleStep base. Compile errors in the script appear as validation warnings, and the
 * script entity is exported along with the step.
 */
using System;
using System.Reflection;
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreRuleSteps;

namespace Scripting
{
    [Writable]
    public class DefinedScriptRuleStep : InvokeMethodRuleStep, IValidationSource, IExportable
    {
        public DefinedScriptRuleStep()
        {
        }

        /// <summary>
        /// Only the id is kept, not the storage object, so every later access goes through the
        /// cache.
        /// </summary>
        public DefinedScriptRuleStep(ScriptStorage storage)
        {
            this.storageId = storage.Id;
        }

        private string storageId;
        /// <summary>
        /// Searches the cache on every read and yields null when no cached script has this id.
        /// </summary>
        private ScriptStorage storage
        {
            get 
            {
                EntityCache<ScriptStorage> scriptCache = EntityCache<ScriptStorage>.GetCache();
                return scriptCache.FindAll(s => s.Id == storageId).FirstOrDefault();
            }
        }


        public override MethodInfo GetMethodInfo()
        {
            if (storage == null)
                return null;

            if (storage.GetAssembly() == null)
                return null;

            // CompilerHelper wraps script text in this namespace and class, so the script's
            // methods are members of it.
            Type methodType = storage.GetAssembly().GetType("MethodNamespace.MethodClass");

            // GetMethods also returns members inherited from object. Filtering on DeclaringType
            // keeps only the methods written in the script, and the first of those is used.
            return methodType.GetMethods().Where(m => m.DeclaringType == methodType).FirstOrDefault();
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            if (storage != null && storage.GetError() != null)
            {
                return new ValidationIssue[] {
                    new ValidationIssue(this, storage.GetError(), "", BreakLevel.Warning, "ScriptCode")
                };
            }

            // A null result, not an empty array, means there are no issues.
            return null;
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // The passed entities are ignored. The result holds only the referenced script, or is
            // null if it no longer resolves.
            if (storage != null)
                return new IORMEntity[] { storage };
            else
                return null;
        }
    }
}
