/*
 * Deletes one record from an OData entity set, chosen by its key values. InputData offers one flow
 * input per key property of the set's entity type, so the flow can supply those values. Run finds
 * the entity set in the service reference's contract assembly and checks that every key has a
 * non-null value. It then narrows the set's query with the assembly's generated ByKey extension,
 * fetches that record, marks it deleted and saves. Problems are raised as LoggedException, and
 * validation reports a fatal issue when the entity type cannot be found.
 */
using TorveNor;
using TorveNor.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [Writable]
    public class DeleteODataEntityStep : BaseODataStep, ISyncStep, IDataConsumer
    {
        public DeleteODataEntityStep() { }
        public DeleteODataEntityStep(string serviceRefId, string entitySetName) : base(serviceRefId, entitySetName) { }

        public override string StepName
        {
            get
            {
                // The name is built from the set name, so an entity set "Orders" gives "Delete
                // From Orders".
                return "Delete From " + EntitySetName;
            }
        }
        public DataDescription[] InputData
        {
            get
            {
                // Any failure while resolving the type gives an empty input list instead of
                // throwing, so the step still has inputs to show.
                try
                {
                    Type entityType = FindEntityType();
                    if (entityType == null)
                        return new DataDescription[] { };
                    // Each input takes the key property's type and name, and Run later reads key
                    // values from data.Data under these same names.
                    return ODataUtility.FindKeysOfEntityType(entityType).Select(k => new DataDescription(k.PropertyType, k.Name)).ToArray();
                }
                catch
                {
                    return new DataDescription[] { };
                }
            }
        }
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Success")
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            Assembly contractAssembly = ServiceRef.GetAssembly();
            ODataEntitySetInfo entitySetInfo = ODataUtility.FindEntitySetInAssembly(contractAssembly, EntitySetName);
            if (entitySetInfo == null)
                throw new LoggedException("No entity set named '" + EntitySetName + "' found on " + ServiceRef.EntityName);
            var keys = ODataUtility.FindKeysOfEntityType(entitySetInfo.GetEntityType());
            if (keys.Length == 0)
                throw new LoggedException("No keys found on entity type " + entitySetInfo.GetEntityType().FullName);
            // A key counts as missing when its name is absent from the inputs or its value is
            // null. All missing keys are reported together, for example "Id, Region".
            var missingKeys = keys.Where(k => !data.Data.ContainsKey(k.Name) || data.Data[k.Name] == null).ToArray();
            if (missingKeys.Length > 0)
                throw new LoggedException("The following required key values were not found: " + string.Join(", ", missingKeys.Select(k => k.Name)));

            Type containerType = ODataUtility.FindContainerType(contractAssembly);
            var container = CreateContainer(containerType);
            // Reading the entity-set property from the new container instance gives that set's
            // query object; the as-cast yields null if it is some other type.
            var dataServiceQuery = entitySetInfo.Property.GetValue(container) as Microsoft.OData.Client.DataServiceQuery;
            if (dataServiceQuery == null)
                throw new LoggedException("Couldn't find entity set '" + EntitySetName + "' on type " + containerType.FullName);

            // ByKey is looked up on the contract assembly's type named ExtensionMethods, by the
            // overload that takes this entity-set property's type and a dictionary.
            var byKeyMethod = contractAssembly.GetTypes().First(x => x.Name == "ExtensionMethods").GetMethod("ByKey", new Type[] { entitySetInfo.Property.PropertyType, typeof(Dictionary<string, object>) });
            if (byKeyMethod == null)
                throw new LoggedException("Couldn't filter by key for " + EntitySetName);

            // Only the key properties go into the dictionary, named as on the entity type, so
            // ByKey filters on exactly the full key.
            Dictionary<string, object> keysDictionary = new Dictionary<string, object>();
            foreach (var key in keys)
            {
                keysDictionary[key.Name] = data.Data[key.Name];
            }

            // ByKey is invoked as a static extension method, with the query as its first argument.
            var filteredDataServiceQuery = byKeyMethod.Invoke(null, new object[] { dataServiceQuery, keysDictionary });
            // Calling GetValue on the narrowed query fetches the single record, which DeleteObject
            // needs as an object instance.
            var record = filteredDataServiceQuery.GetType().GetMethod("GetValue").Invoke(filteredDataServiceQuery, null);

            // DeleteObject only marks the record for deletion; nothing is sent to the service
            // until SaveChanges runs.
            container.DeleteObject(record);
            container.SaveChanges(Microsoft.OData.Client.SaveChangesOptions.None);
            return new ResultData("Success");
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (FindEntityType() == null)
                issues.Add(new ValidationIssue(this, "Entity type not found", "", BreakLevel.Fatal));
            return issues.ToArray();
        }
    }
}
