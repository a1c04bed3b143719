/*
 * Base for flow steps that act on one external entity type. It stores only the type's full name,
 * resolves that name back to a Type on every GetEntityType call, and looks up the platform fetcher
 * registered for the type so that subclasses can call it from Run.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using System;

namespace TorveNor.ServiceLayer
{
    [Writable]
    public abstract class BaseExternalStep : ISyncStep
    {
        /// <summary>
        /// This is the only stored state. The parameterless constructor leaves it null.
        /// </summary>
        [WritableValue]
        private string typeName;

        public abstract OutcomeScenarioData[] OutcomeScenarios { get; }

        public BaseExternalStep()
        {
        }

        public BaseExternalStep(Type type)
        {
            typeName = type.FullName;
        }

        protected Type GetEntityType()
        {
            // GetEntityType throws a LoggedException instead of returning null. GetFetcher and any
            // step output description that calls it therefore fail as soon as the named type
            // cannot be found.
            Type toret = TypeUtilities.FindTypeByFullName(typeName, true);
            if (toret == null)
                throw new LoggedException("could not find type " + typeName);
            return toret;
        }

        protected BaseExternalPlatformEntityFetcher GetFetcher()
        {
            if (PlatformEntityFetcher.Instance.GetObject(GetEntityType()) is BaseExternalPlatformEntityFetcher fetcher)
                return fetcher;
            else
                throw new LoggedException("could not find platform fetcher for " + GetEntityType().FullName);
        }

        public abstract ResultData Run(StepStartData data);
    }
}
