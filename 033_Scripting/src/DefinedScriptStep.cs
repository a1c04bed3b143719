/*
 * Binds a stored script to a flow step that invokes the script's method through the
 * InvokeMethodStep base. Only the script id is held, and the ScriptStorage is looked up in the
 * entity cache on each access. The script's compile error becomes a warning on ScriptCode, and
 * export takes the script entity with the step.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;
using System.Reflection;
using TorveNor;

namespace Scripting
{
    [Writable()]
    public class DefinedScriptStep : InvokeMethodStep, IValidationSource, IExportable
    {
        public DefinedScriptStep()
        {
        }

        public DefinedScriptStep(ScriptStorage storage)
        {
            // Later lookups depend on this id alone.
            this.storageId = storage.Id;
        }

        private string storageId;
        /// <summary>
        /// Each read queries the cache again. A script that is no longer cached makes this null,
        /// and then every method below returns null.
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

            Type methodType = storage.GetAssembly().GetType("MethodNamespace.MethodClass");

            // Only methods declared by the generated MethodClass count, so inherited object
            // methods such as ToString are skipped.
            return methodType.GetMethods().Where(m => m.DeclaringType == methodType).FirstOrDefault();
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            if (storage != null && storage.GetError() != null)
            {
                // The script's compile error is reported as a warning on the ScriptCode property.
                return new ValidationIssue[] {
                    new ValidationIssue(this, storage.GetError(), "", BreakLevel.Warning, "ScriptCode")
                };
            }

            return null;
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // The export result is independent of the entities argument.
            if (storage != null)
                return new IORMEntity[] { storage };
            else
                return null;
        }
    }
}
