/*
 * Creates one entity in an OData entity set through the client assembly generated for a service
 * reference. The entity object arrives as an input named after its type and is returned unchanged
 * under the same name on Success. With SelectiveCreate on, only the chosen properties plus the key
 * properties are sent. The choice comes from PropertiesToSend set at design time, or from a string
 * array input at runtime, and is applied by setting non-public members of the OData client's
 * tracking objects through reflection before SaveChanges. The setters raise change notifications
 * for InputData because both flags decide whether the runtime input exists.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using Microsoft.OData.Client;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [Writable]
    public class CreateODataEntityStep : BaseODataStep, ISyncStep, IDataConsumer, IValidationSource
    {
        [WritableValue]
        private bool selectiveCreate;

        [WritableValue]
        private bool choosePropertiesAtRuntime;

        [WritableValue]
        private string[] propertiesToSend;

        /// <summary>
        /// Name of the optional runtime input holding property names; InputData and Run must use
        /// the same constant.
        /// </summary>
        private const string PROPERTIES_TO_SEND_INPUT = "Properties To Send";

        /// <summary>
        /// E.g. the entity set Orders gives "Create In Orders".
        /// </summary>
        public override string StepName => "Create In " + EntitySetName;

        public CreateODataEntityStep() : base() { }

        public CreateODataEntityStep(string serviceRefId, string entitySetName) : base(serviceRefId, entitySetName) { }

        protected override bool StepTypeAllowsCrossCompany => false;

        [PropertyClassification(0, "Send Only Chosen Properties", new string[] { "Settings" })]
        public bool SelectiveCreate
        {
            get => selectiveCreate;
            set
            {
                selectiveCreate = value;
                OnPropertyChanged("SelectiveCreate");
                // InputData depends on selectiveCreate, so listeners are told to read it again.
                OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(10, "Choose Properties At Runtime", new string[] { "Settings" })]
        [BooleanPropertyHidden("SelectiveCreate", false)]
        public bool ChoosePropertiesAtRuntime
        {
            get => choosePropertiesAtRuntime;
            set
            {
                choosePropertiesAtRuntime = value;
                OnPropertyChanged("ChoosePropertiesAtRuntime");
                // Together with SelectiveCreate, this flag decides whether InputData includes the
                // runtime properties input.
                OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(20, "Properties to Send", new string[] { "Settings" })]
        [BooleanPropertyHidden("SelectiveCreate", false)]
        [BooleanPropertyHidden("ChoosePropertiesAtRuntime", true)]
        [CheckboxListEditor(nameof(AllEntityProperties))]
        public string[] PropertiesToSend
        {
            get => propertiesToSend;
            set
            {
                propertiesToSend = value;
                OnPropertyChanged("PropertiesToSend");
            }
        }

        [PropertyHidden]
        public string[] AllEntityProperties
        {
            get
            {
                try
                {
                    var type = FindEntityType();
                    if (type == null) return new string[0];
                    var properties = new HashSet<string>(ODataUtility.FindEntityPropertiesOnType(type).Select(x => x.Property.Name));
                    var keys = ODataUtility.FindKeysOfEntityType(type);
                    if (keys.Length == 0) return new string[0];
                    foreach (var key in keys)
                    {
                        properties.Remove(key.Name);
                    }
                    return properties.ToArray();
                }
                catch
                {
                    return new string[0];
                }
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                var type = FindEntityType();
                if (type == null) return new DataDescription[0];
                var datas = new List<DataDescription>();
                // The entity input is named by the CLR type name, e.g. a type Customer gives an
                // input called "Customer", which Run reads by that same name.
                datas.Add(new DataDescription(type, type.Name, false));
                if (selectiveCreate && choosePropertiesAtRuntime)
                {
                    // Added only when both flags are on, the only case in which Run reads this
                    // input.
                    datas.Add(new DataDescription(typeof(string), PROPERTIES_TO_SEND_INPUT, true));
                }
                return datas.ToArray();
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var type = FindEntityType();
                if (type == null) return new OutcomeScenarioData[0];
                // The output reuses the input's description because Run returns the same entity
                // object it was given.
                return new[] { new OutcomeScenarioData("Success", new[] { new DataDescription(type, type.Name, false) }) };
            }
        }

        public ResultData Run(StepStartData data)
        {
            var asm = ServiceRef.GetAssembly();
            // find the entity type
            var esInfo = ODataUtility.FindEntitySetInAssembly(asm, EntitySetName);
            var entityType = esInfo?.GetEntityType();
            // Run looks up the entity set itself instead of calling FindEntityType, and fails with
            // this message if it is missing.
            if (entityType == null) throw new LoggedException($"No entity set named '{EntitySetName}' found on {ServiceRef.EntityName}");

            // find the container
            var containerType = ODataUtility.FindContainerType(asm, true);
            var dataService = CreateContainer(containerType);

            // find the entity in the input data
            if (!data.Data.ContainsKey(entityType.Name) || data.Data[entityType.Name] == null)
            {
                throw new LoggedException($"Input entity '{entityType.Name}' not found");
            }
            var entity = data.Data[entityType.Name];

            // validate key values are there
            var keyProps = ODataUtility.FindKeysOfEntityType(entityType);
            if (keyProps.Length == 0) throw new LoggedException($"No keys found on entity type {entityType.FullName}");
            // Keys are read from the entity object, not from separate inputs; a value-type key
            // left at 0 is not null and passes.
            var missingKeys = keyProps.Where(prop => prop.GetValue(entity) == null).ToArray();
            if (missingKeys.Length > 0) throw new LoggedException($"The following required key values were not found: {string.Join(", ", missingKeys.Select(k => k.Name))}");

            // place entity of type into collection
            dataService.AddObject(EntitySetName, entity);

            // AddObject above registers the entity with the tracker, and that registration creates
            // the descriptor looked up below.
            if (selectiveCreate)
            {
                string[] propsToSend;
                if (choosePropertiesAtRuntime)
                {
                    // A value that is not a string[] becomes null through the as cast and leads to
                    // the exception below.
                    propsToSend = data.Data[PROPERTIES_TO_SEND_INPUT] as string[];
                }
                else
                {
                    propsToSend = propertiesToSend;
                }
                if (propsToSend == null) throw new LoggedException($"Properties To Send missing");
                // Keys are appended to the chosen names, e.g. chosen {Name} with key Id gives
                // {Name, Id}; a key chosen twice collapses in the HashSet below.
                propsToSend = propsToSend.Concat(keyProps.Select(keyProp => keyProp.Name)).ToArray();

                // something in ODataLib doesn't play that well with an empty PropertiesToSerialize and won't work, so we add the PK properties

                // set PropertiesToSerialize on the entity descriptor so only the chosen properties are sent
                var descriptor = dataService.EntityTracker
                                        .GetType()
                                        .GetField("entityDescriptors", BindingFlags.NonPublic | BindingFlags.Instance)
                                        .GetValue(dataService.EntityTracker)
                                        as Dictionary<object, EntityDescriptor>;
                // The match uses reference equality, because == on object operands compares
                // references, so it finds the exact instance added above.
                var entityDescriptor = descriptor.First(pair => pair.Key == entity).Value;
                // PropertiesToSerialize is non-public and so is set through reflection; with
                // UsingDataServiceCollection set next, SaveChanges with PostOnlySetProperties
                // limits the POST to these names.
                entityDescriptor.GetType().GetProperty("PropertiesToSerialize", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(entityDescriptor, new HashSet<string>(propsToSend));

                // update data service container to understand
                dataService.GetType().GetProperty("UsingDataServiceCollection", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dataService, true);

                // submit change
                dataService.SaveChanges(SaveChangesOptions.PostOnlySetProperties);
            }
            else
            {
                // save changes
                dataService.SaveChanges(SaveChangesOptions.None);
            }

            // return result
            return new ResultData("Success", new DataPair[]
            {
                new DataPair(entityType.Name, entity)
            });
        }

        /// <summary>
        /// Only the entity type is checked; a selective create with no chosen properties is caught
        /// only in Run.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            var type = FindEntityType();
            if (type == null)
            {
                issues.Add(new ValidationIssue(this, "Entity type not found", "", BreakLevel.Fatal));
            }
            return issues.ToArray();
        }
    }
}
