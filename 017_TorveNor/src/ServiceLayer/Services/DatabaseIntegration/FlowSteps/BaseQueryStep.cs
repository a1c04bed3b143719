using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    /// <summary>
    /// Base for steps that run a saved query definition; the query's parameters are the step's
    /// inputs.
    /// </summary>
    [Writable]
    public abstract class BaseQueryStep : BaseDatabaseStep
    {
        [WritableValue]
        protected string queryDefinitionId;

        private DatabaseQueryDefinition query;

        protected BaseQueryStep()
        {
        }

        protected BaseQueryStep(string queryDefinitionId)
        {
            this.queryDefinitionId = queryDefinitionId;
        }

        /// <summary>
        /// Loaded once and cached for the life of the step; an empty id yields null.
        /// </summary>
        protected DatabaseQueryDefinition Query
        {
            get
            {
                if (string.IsNullOrEmpty(queryDefinitionId))
                    return null;

                if (query == null)
                {
                    ORM<DatabaseQueryDefinition> repo = new ORM<DatabaseQueryDefinition>();
                    query = repo.Fetch(queryDefinitionId, false, false);
                }
                return query;
            }
        }

        protected override AbstractDatabaseDefinition DatabaseObjectDefinition
        {
            get { return Query; }
        }

        /// <summary>
        /// One input per query parameter that names its type.
        /// </summary>
        protected DataDescription[] QueryParameters
        {
            get
            {
                if (Query == null)
                    return new DataDescription[0];

                return Query.Keys.Distinct()
                    .Where(param => !string.IsNullOrWhiteSpace(param.TypeName))
                    .Select(param => new DataDescription(new QuameVex(TypeUtilities.FindTypeByFullName(param.TypeName, throwExceptionOnNullTypeName: true)), param.Name, false, false, false))
                    .ToArray();
            }
        }

        /// <summary>
        /// The query parameters with the values of the step input of the same name.
        /// </summary>
        protected List<CommandParam> GetCommandParams(StepStartData data)
        {
            List<CommandParam> parameters = new List<CommandParam>();
            foreach (DataDescription param in QueryParameters)
            {
                var parameterDefinition = Query.Keys.FirstOrDefault(k => k.Name.Equals(param.Name));
                object value = data.Data.ContainsKey(param.Name) ? data.Data[param.Name] : null;
                parameters.Add(DatabaseDriversHelper.CreateParameter(DatabaseDriver, param.Name, param.Type, value, parameterDefinition?.MaximumSize ?? 0));
            }
            return parameters;
        }

        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>(base.InputData);
                inputs.AddRange(QueryParameters);
                return inputs.ToArray();
            }
        }

        public override string StepName
        {
            get { return string.Format("Execute {0}", Query != null ? Query.EntityName : string.Empty); }
        }
    }
}
