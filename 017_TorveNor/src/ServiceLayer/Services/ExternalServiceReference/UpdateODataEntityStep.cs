/*
 * Flow step that updates one existing entity on an external OData service through the generated
 * proxy assembly, either in an entity set by key or as a singleton. Its settings choose a full
 * replace or a partial update of chosen properties, fixed at design time or supplied at runtime,
 * and they also shape InputData. Run fetches the current server entity so the context tracks it.
 * It then puts the caller's input object into that tracking descriptor through the client's
 * internal fields, and saves with ReplaceOnUpdate or PostOnlySetProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using Microsoft.OData.Client;
using Microsoft.OData.ConnectedService;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	[Writable]
	public class UpdateODataEntityStep : BaseODataStep, ISyncStep, IDataConsumer, IValidationSource
	{
		/// <summary>
		/// Fixed by the constructor and stored with the step. It switches Run between the singleton
		/// and the keyed lookup, keeps keys in AllEntityProperties, and changes the step name.
		/// </summary>
		[WritableValue]
		private bool isSingleton;

		/// <summary>
		/// For example, set "Orders" gives "Update In Orders", while a singleton "Me" gives "Update
		/// Me".
		/// </summary>
		public override string StepName => isSingleton ? "Update " + EntitySetName : "Update In " + EntitySetName;

		public UpdateODataEntityStep()
		{

		}
		public UpdateODataEntityStep(string serviceRefId, string entitySetName, bool isSingleton) : base(serviceRefId, entitySetName)
		{
			this.isSingleton = isSingleton;
		}

		[WritableValue]
		private bool selectiveUpdate = false;
		[PropertyClassification(0, "Update Only Chosen Properties", new string[] { "Settings" })]
		public bool SelectiveUpdate
		{
			get
			{
				return selectiveUpdate;
			}
			set
			{ 
				// InputData is also raised because the runtime list input appears only when both
				// this flag and ChoosePropertiesAtRuntime are on.
				this.selectiveUpdate = value;
				OnPropertyChanged("SelectiveUpdate");
				// Because this changes the inputs
				OnPropertyChanged("InputData");
			}
		}

		[WritableValue]
		private bool choosePropertiesAtRuntime = false;
		[PropertyClassification(10, "Choose Properties At Runtime", new string[] { "Settings" })]
		[BooleanPropertyHidden("SelectiveUpdate", false)]
		public bool ChoosePropertiesAtRuntime
		{
			get
			{
				return choosePropertiesAtRuntime;
			}
			set
			{
				this.choosePropertiesAtRuntime = value;
				OnPropertyChanged("ChoosePropertiesAtRuntime");
				// Because this changes inputs
				OnPropertyChanged("InputData");
			}
		}

		[WritableValue]
		private string[] propertiesToSend;
		[PropertyClassification(20, "Properties to Update", new string[] { "Settings" })]
		[BooleanPropertyHidden("SelectiveUpdate", false)]
		[BooleanPropertyHidden("ChoosePropertiesAtRuntime", true)]
		[CheckboxListEditor("AllEntityProperties")]
		public string[] PropertiesToSend
		{
			get
			{
				return propertiesToSend;
			}
			set
			{
				this.propertiesToSend = value;
				OnPropertyChanged("PropertiesToSend");
			}
		}

		/// <summary>
		/// Feeds the checkbox list for PropertiesToSend. Any exception, including a type with no
		/// Key attribute, yields an empty list so the editor shows no choices rather than failing.
		/// </summary>
		[PropertyHidden] // PropertiesToSend is an editor source - so AllEntityProperties does not need to be displayed
		public string[] AllEntityProperties
		{
			get
			{
				try
				{
					Type entityType = FindEntityType();
					if (entityType == null)
					{
						return new string[0];
					}
					var props = new HashSet<string>(ODataUtility.FindEntityPropertiesOnType(entityType).Select(x => x.Property.Name));
					// Remove keys from update, because they can't be set or won't be availabile
					var keys = ODataUtility.FindKeysOfEntityType(entityType);
					if (keys.Length == 0)
					{
						return new string[0];
					}
					// Singletons do not permit key modification, which this would be if the user chose a key just now.
					if (!isSingleton)
					{
						foreach (var key in keys)
						{
							props.Remove(key.Name);
						}
					}
					return props.ToArray();
				}
				catch
				{
					return new string[0];
				}
			}
		}

		private const string PROPERTIES_TO_UPDATE_INPUT = "Properties To Update";
		/// <summary>
		/// The entity input is named after the entity type's Name, and Run reads it back under that
		/// same name.
		/// </summary>
		public DataDescription[] InputData
		{
			get
			{
				Type entityType = FindEntityType();
				if (entityType == null)
				{
					return new DataDescription[0];
				}
				var inputs = new List<DataDescription>();
				inputs.Add(new DataDescription(entityType, entityType.Name, false));

				// The runtime list of property names is only an input when both SelectiveUpdate
				// and ChoosePropertiesAtRuntime are on.
				if (selectiveUpdate && choosePropertiesAtRuntime)
				{
					inputs.Add(new DataDescription(typeof(string), PROPERTIES_TO_UPDATE_INPUT, true));
				}

				return inputs.ToArray();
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

		private string SetOrSingleton => isSingleton ? "singleton" : "entity set";

		public ResultData Run(StepStartData data)
		{
			var assembly = ServiceRef.GetAssembly();
			var setInfo = ODataUtility.FindEntitySetInAssembly(assembly, EntitySetName);
			var entityType = setInfo?.GetEntityType();
			if (entityType == null)
			{
				throw new LoggedException($"No {SetOrSingleton} named '{EntitySetName}' found on {ServiceRef.EntityName}");
			}

			var containerType = ODataUtility.FindContainerType(assembly, true);
			var container = CreateContainer(containerType);

			// The input must be present and non-null under the entity type's Name, matching the
			// first entry of InputData.
			if (!data.Data.ContainsKey(entityType.Name) || data.Data[entityType.Name] == null)
			{
				throw new LoggedException($"Input entity '{entityType.Name}' not found");
			}
			var entity = data.Data[entityType.Name] as Object;
			
			object entitySet;
			if (isSingleton)
			{
				// For a singleton, the container property already is the single-entity query, so
				// no key lookup is needed.
				entitySet = setInfo.Property.GetValue(container);
			}
			else
			{
				var keys = ODataUtility.FindKeysOfEntityType(entityType);
				if (keys.Length == 0)
				{
					throw new LoggedException($"No keys found on entity type {entityType.FullName}");
				}
				var query = setInfo.Property.GetValue(container) as DataServiceQuery;
				if (query == null)
				{
					throw new LoggedException($"Couldn't find entity set '{EntitySetName}' on type {containerType.FullName}");
				}
				// ByKey is taken from the generated ExtensionMethods class, using the overload
				// that takes the set's query type and a key dictionary. First throws if that class
				// is absent.
				var byKey = assembly.GetTypes().First(x => x.Name == "ExtensionMethods").GetMethod("ByKey", new Type[] { setInfo.Property.PropertyType, typeof(Dictionary<string, object>) });
				if (byKey == null)
				{
					throw new LoggedException($"Couldn't filter by key for {EntitySetName}");
				}
				var kvps = new Dictionary<string, object>();
				var keysMissed = new List<PropertyInfo>();
				try
				{
					// All key values are read before failing, so every null key is reported
					// together. For example, keys Id and Region with Region null give "...:
					// Region".
					foreach (var key in keys)
					{
						var value = key.GetValue(entity);
						if (value == null)
						{
							keysMissed.Add(key);
						}
						kvps[key.Name] = value;
					}
				}
				catch
				{
					throw new LoggedException("Couldn't get key values from entity (possibly the wrong type)");
				}
				if (keysMissed.Count > 0)
				{
					throw new LoggedException("The following required key values were not found: " + string.Join(", ", keysMissed.Select(k => k.Name)));
				}
				entitySet = byKey.Invoke(null, new object[] { query, kvps });
			}

			if (entitySet == null)
			{
				throw new LoggedException($"Couldn't find {SetOrSingleton} '{EntitySetName}' on type {containerType.FullName}");
			}
			// Running the query both checks that the entity exists on the service and leaves the
			// server copy tracked by the context, which the descriptor search below needs.
			if (entitySet.GetType().GetMethod("GetValue").Invoke(entitySet, null) == null)
			{
				throw new LoggedException($"Entity doesn't exist on service");
			}
			// The tracker's private map from tracked object to EntityDescriptor is read so that
			// the tracked server copy can be replaced with the input object.
			var descriptors = container.EntityTracker.GetType().GetField("entityDescriptors", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(container.EntityTracker) as Dictionary<object, EntityDescriptor>;
			var exactEntities = new List<KeyValuePair<object, EntityDescriptor>>();
			// NOTE: Not sure how to account for difference between case-insensitive and case-sensitive lookup on key values.
			// This simplistic full iteration allows for that, but may have performance impacts on large datasets,
			// even though in practice only few will match.
			foreach (var kvp in descriptors)
			{
				// The first pass compares string keys ignoring case, so a tracked key "abc"
				// matches an input key "ABC".
				if (ODataUtility.KeysMatch(entityType, kvp.Key, entity, true))
				{
					exactEntities.Add(kvp);
				}
			}

			KeyValuePair<object, EntityDescriptor>? singleKeyPair = null;
			if (exactEntities.Count == 1)
			{
				singleKeyPair = exactEntities[0];
			}
			else if (exactEntities.Count > 1)
			{
				// With several case-insensitive matches, the first exact-case match is chosen; if
				// there is none, the update stops.
				foreach (var kvp in exactEntities)
				{
					if (ODataUtility.KeysMatch(entityType, kvp.Key, entity, false))
					{
						singleKeyPair = kvp;
						break;
					}
				}
				if (singleKeyPair == null)
				{
					throw new LoggedException($"Multiple case-insensitive entity key matches found, but no case-sensitive match");
				}
			}

			if (singleKeyPair == null)
			{
				// A singleton may match no keys; it falls back to the only tracked entity when
				// exactly one exists.
				if (isSingleton && descriptors.Count == 1)
				{
					singleKeyPair = descriptors.First();
				}
				else
				{
					throw new LoggedException($"Unexpected error while fetching entity from '{EntitySetName}'");
				}
			}
			// The descriptor is pointed at the input object and the map re-keyed to it.
			// UpdateObject then treats the input as the tracked entity and marks it modified, with
			// no second fetch.
			singleKeyPair.Value.Value.GetType().GetField("entity", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(singleKeyPair.Value.Value, entity);
			descriptors.Remove(singleKeyPair.Value.Key);
			descriptors.Add(entity, singleKeyPair.Value.Value);
			container.UpdateObject(entity);

			if (selectiveUpdate)
			{
				string[] chosenProperties;
				// The runtime list is read from the step input and the design-time list from
				// PropertiesToSend; either being null stops the update before anything is sent.
				if(selectiveUpdate && choosePropertiesAtRuntime)
				{
					chosenProperties = data.Data[PROPERTIES_TO_UPDATE_INPUT] as string[];
				}
				else
				{
					chosenProperties = propertiesToSend;
				}
				if (chosenProperties == null)
				{
					throw new LoggedException("Properties To Update missing");
				}
				// The descriptor's internal PropertiesToSerialize set and the context's
				// UsingDataServiceCollection flag are set before SaveChanges, so
				// PostOnlySetProperties sends only the chosen names.
				singleKeyPair.Value.Value.GetType().GetProperty("PropertiesToSerialize", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(singleKeyPair.Value.Value, new HashSet<string>(chosenProperties));
				container.GetType().GetProperty("UsingDataServiceCollection", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(container, true);
				container.SaveChanges(SaveChangesOptions.PostOnlySetProperties);
			}
			else
			{
				// Without selective update, the whole entity is sent with ReplaceOnUpdate,
				// replacing the server's copy.
				container.SaveChanges(SaveChangesOptions.ReplaceOnUpdate);
			}

			return new ResultData("Success");
		}

		public ValidationIssue[] GetValidationIssues()
		{
			var issues = new List<ValidationIssue>();
			// A missing entity type is fatal. An empty design-time property list is only a
			// warning, but at runtime a null list throws in Run.
			if (this.FindEntityType() == null)
			{
				issues.Add(new ValidationIssue(this, "Entity type not found", "", BreakLevel.Fatal));
			}

			if (this.SelectiveUpdate && !this.ChoosePropertiesAtRuntime)
			{
				if (this.PropertiesToSend == null || this.PropertiesToSend.Length == 0)
				{
					issues.Add(new ValidationIssue(this, "No properties chosen", "", BreakLevel.Warning, "PropertiesToSend"));
				}
			}

			return issues.ToArray();
		}
	}
}
