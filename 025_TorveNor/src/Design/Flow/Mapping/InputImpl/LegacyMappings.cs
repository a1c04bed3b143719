/*
 * Supplies flow input values in several ways: a stored constant, the single output of a converter
 * flow run synchronously, an array gathered from sub-mappings, an object whose writable members
 * are filled from sub-mappings, and a date moved forward or back by an offset. Each mapping
 * produces its value in GetInputValue, and the composite ones call GetInputValue on their
 * sub-mappings, handing down the consumer and flow data. UsesData and ChangeDataName pass through
 * sub-mappings recursively, and validation checks each sub-mapping against the data it feeds.
 * Array and object builders persist their sub-mappings under a "count" key plus "item_0",
 * "item_1", and so on. Converter results are kept in a static cache shared by all instances and
 * keyed by flow and start data.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
	#region ConstantInputMapping

	/// <summary>
	/// Keeps a fixed value in two forms: the live object in _value and a serialized
	/// ConstantWritableHolder in data. GetInputValue returns simple types as they are, clones
	/// ICloneable values, and for anything else rebuilds the value through a DataGraph over the
	/// saved bytes. Entity values pass through VerifyValueFresh so that a refetched copy can
	/// replace the stored one.
	/// </summary>
	[Writable]
	public sealed class ConstantInputMapping : InputMappingBase, IWritable, IFlowAwareMapping, TorveNor.Design.Properties.IContextValueChangedAware
	{
		/// <summary>
		/// Shared by all instances; in the shown code only VerifyValueFresh uses it, to refetch
		/// entities by primary key.
		/// </summary>
		private static TorveNor.Data.ORMapper.DynamicORM orm = new TorveNor.Data.ORMapper.DynamicORM();

		/// <summary>
		/// ToString lists array elements only when the length is at most this value or
		/// VerboseOutput is set; a 12-element array prints as "[12 items.  View mapping for
		/// values]".
		/// </summary>
		internal static int listOutLength = 10;

		/// <summary>
		/// Each thread has its own copy, so turning on verbose output affects ToString only on the
		/// thread that set it.
		/// </summary>
		[ThreadStatic]
		internal static bool VerboseOutput = false;

		private object _value;

		/// <summary>
		/// Serialized holder bytes; when present together with _value they back the clone path and
		/// TreatAsNull, and null means "not serialized yet".
		/// </summary>
		private byte[] data;

		/// <summary>
		/// When true, the Value setter never produces bytes; GetInputValue or Save serialize on
		/// demand instead.
		/// </summary>
		bool isTemporary;

		/// <summary>
		/// JsonStorage over data, built lazily by GetInputValue; every path that changes _value or
		/// data resets it so a stale copy is not deserialized.
		/// </summary>
		JsonStorage cloneData;

		/// <summary>
		/// Last entity fetched by VerifyValueFresh and when that fetch happened; later calls reuse
		/// it until the entity type reports a change since that time.
		/// </summary>
		object freshedValue;
		DateTime? freshedDateTime;

		/// <summary>
		/// Non-entity values come back unchanged. For an entity, a fresh copy is fetched by primary
		/// key and cached; when nothing has been fetched the passed value is returned instead.
		/// </summary>
		public object VerifyValueFresh(object value)
		{
			if (value is TorveNor.Data.ORMapper.BaseORMEntity entity)
			{
				// An entity is fetched again only when its type has changed since the last fetch;
				// otherwise the cached copy is returned.
				if (freshedDateTime.HasValue && !TorveNor.Data.ORMapper.DynamicORM.HasValueChangedSince(value.GetType(), freshedDateTime.Value))
					return freshedValue ?? value;
				string key = entity.GetPrimaryKeyValue(false);
				if (key != null)
					freshedValue = orm.Fetch(value.GetType(), key, false, false);
				// The timestamp is set even when no key was found, so further calls return the
				// cached result until DynamicORM reports a change to the type.
				freshedDateTime = DateUtilities.FastNow();
				return freshedValue ?? value;
			}
			return value;
		}

		public ConstantInputMapping()
		{
		}

		/// <summary>
		/// A temporary constant holds its value without keeping serialized bytes.
		/// </summary>
		public ConstantInputMapping(bool temp)
		{
			this.isTemporary = temp;
		}

		/// <summary>
		/// Passes a null value with createDefaultIfNull true, so the constant starts with
		/// GetDefaultConstantValue for the described type.
		/// </summary>
		public ConstantInputMapping(DataDescription data)
			: this(data.Name, data.FullTypeName, data.IsList, null, true)
		{
		}

		public ConstantInputMapping(DataDescription data, bool isTemporary)
			: this(data)
		{
			this.isTemporary = isTemporary;
		}

		public ConstantInputMapping(string name, string typeName, bool isList, object value, bool createDefaultIfNull = true, bool temp = false)
		{
			// Must be assigned before Value below, because the Value setter reads isTemporary to
			// decide whether to serialize.
			this.isTemporary = temp;
			InputDataName = name;
			InputDataTypeName = typeName;
			InputDataIsList = isList;
			if (value != null)
				Value = value;
			else if (createDefaultIfNull && typeName != null)
				Value = GetDefaultConstantValue(isList, typeName);
		}

		/// <summary>
		/// Brings _value and data into step, then hands out the value by one of three routes based
		/// on its type. Returns null when neither form holds a value.
		/// </summary>
		public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, string valueName, object parentObject)
		{
			// Only bytes are present: the value is restored from them. If they decode to null, the
			// bytes are dropped as well, so TreatAsNull becomes true.
			if (data != null && _value == null)
			{
				this._value = VerifyValueFresh(TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.Read<ConstantWritableHolder>(data, DataGraph.ReferenceUpdatePolicy.ForceUpdate).Value);
				if (_value == null)
					data = null;
			}

			// Only the value is present (a temporary constant, one read from the ValueType/Value
			// pair, or one after OnContextValueChanged): bytes are written here because the clone
			// route below reads from them.
			if (_value != null && data == null)
			{
				this.data = TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.Write(new ConstantWritableHolder { Value = this.Value });
			}

			if (_value != null)
			{
				// Checked on the inner type as reported by GetInnerType; such values are returned
				// without cloning or refreshing.
				if (TypeUtilities.IsSimpleType(_value.GetType().GetInnerType()))
				{
					return _value;
				}
				else if (_value is ICloneable)
				{
					return VerifyValueFresh((_value as ICloneable).Clone());
				}
				else
				{
					// The storage is cached, but a new DataGraph is built on every call, so each
					// call unpacks the holder again.
					if (cloneData == null)
						cloneData = new JsonStorage(this.data, null, null);

					var g = new DataGraph(cloneData, DataGraph.ReferenceUpdatePolicy.ForceUpdate);
					var o = g.TopObject as ConstantWritableHolder;
					// The bytes must decode to a ConstantWritableHolder; anything else is treated
					// as corrupt data.
					if (o == null)
						throw new Exception("Exception unpacking seralization.");

					return VerifyValueFresh(o.Value);
				}
			}
			else
				return _value;
		}

		/// <summary>
		/// A constant reads no flow data, so it never reports a dependency and has nothing to
		/// rename.
		/// </summary>
		public override bool UsesData(string name)
		{
			return false;
		}

		public override void ChangeDataName(string fromName, string toName)
		{
		}

		/// <summary>
		/// Save writes only "ValueAsArray"; the else branch reads the ValueType/Value pair that
		/// Save no longer writes. The byte branch sets _value directly without calling
		/// VerifyValueFresh.
		/// </summary>
		public void Read(ReadStream stream)
		{
			if (stream.ContainsValue("ValueAsArray"))
			{
				this.data = (byte[])stream.GetValue("ValueAsArray", typeof(byte[]));
				_value = TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.Read<ConstantWritableHolder>(this.data, DataGraph.ReferenceUpdatePolicy.ForceUpdate).Value;
			}
			else
			{
				string typeString = stream.GetValue<string>("ValueType");
				// An empty or missing type name reads as a null constant.
				if (string.IsNullOrEmpty(typeString))
				{
					this._value = null;
				}
				else
				{
					if (string.IsNullOrEmpty(typeString))
						throw new ArgumentException("no type specified");
					// An unknown type name makes the read fail rather than load a null value.
					Type type = TypeUtilities.FindTypeByFullName(typeString, true);
					if (type == null)
					{
						throw new Exception(string.Format("type '{0}' was not found", typeString));
					}
					this._value = stream.GetValue("Value", type);
				}
			}
			// The value or bytes may have changed, so any storage built over earlier bytes is
			// dropped.
			cloneData = null;
		}

		/// <summary>
		/// Always serializes the current Value, even for a temporary constant or a null value; a
		/// null value is stored as a holder whose Value is null.
		/// </summary>
		public void Save(WriteStream stream)
		{
			var bytes = TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.Write(new ConstantWritableHolder { Value = this.Value });
			// changed to save as byte array to preserve constant data through a converstion
			stream.Add("ValueAsArray", bytes);
			cloneData = null;
		}

		public override string ToString()
		{
			if (Value == null)
				return "[null]";
			else if (Value.GetType().IsArray)
			{
				Array a = (Array)Value;
				if (!VerboseOutput && a.Length > listOutLength)
				{
					return "[" + a.Length + " items.  View mapping for values]";
				}
				else
				{
					List<string> list = new List<string>();
					foreach (object o in a)
					{
						list.Add(o.ToString());
					}
					return string.Join(", ", list);
				}
			}
			else
			{
				return Value.ToString();
			}
		}

		#region public object Value

		/// <summary>
		/// The value of the constant
		/// </summary>
		public object Value
		{
			get { return _value; }
			// Setting the value also refreshes or clears the bytes and resets cloneData, so
			// GetInputValue never serves an older serialized copy.
			set
			{
				_value = value;
				if (!isTemporary)
				{
					if (value == null)
						this.data = null;
					else
						this.data = TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.Write(new ConstantWritableHolder { Value = this.Value });
				}
				else
					this.data = null;
				cloneData = null;
			}
		}
		#endregion

		#region public bool TreatAsNull { get; }

		/// <summary>
		/// True only when there is neither a live value nor bytes, for example after GetInputValue
		/// found that the bytes decode to null.
		/// </summary>
		public bool TreatAsNull
		{
			get
			{
				return _value == null && data == null;
			}
		}
		#endregion



		#region internal static object GetDefaultConstantValue( bool isList, string inputTypeName )
		/// <summary>
		/// Gets the default value (if any) for a constant value of the given type.
		/// The default value is required because a null value should not be created as null,
		/// rather as 0 or empty string.
		/// </summary>
		internal static object GetDefaultConstantValue(bool isList, string inputTypeName)
		{
			Type inputType = null;
			if (isList)
			{
				object returnValue = null;
				return returnValue;
			}
			else
			{
				object returnValue = null;
				inputType = TypeUtilities.FindTypeByFullName(inputTypeName, true);
				if (inputType == typeof(string))
					returnValue = "";
				else if (inputType == typeof(DateTime))
					returnValue = DateTime.Now;
				else if (inputType != null)
					returnValue = inputType.GetDefaultValue();
				return returnValue;
			}
		}
		#endregion

		#region IInputMapping

		#region public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step)
		/// <summary>
		/// Validates the value with the editor attribute from mappedData, or else the registry's
		/// default editor for its native type. With no mappedData, or no editor, the result is an
		/// empty array; a null result from the editor counts as no issues.
		/// </summary>
		public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();

			PropertyEditorAttribute useAttribute = null;
			if (mappedData != null)
			{
				if (mappedData.EditorAttribute != null)
					useAttribute = mappedData.EditorAttribute;
				else
					useAttribute = DefaultEditorRegistry.GetEditorForType(mappedData.GetNativeType());
			}
			if (useAttribute != null)
			{
				issues.AddRange(useAttribute.GetValidationIssues(this.Value, mappedData) ?? new ValidationIssue[0]);
			}

			return issues.ToArray();
		}
		#endregion

		#endregion

		/// <summary>
		/// Drops both serialized forms so the next GetInputValue reserializes from the current
		/// _value.
		/// </summary>
		public void OnContextValueChanged()
		{
			data = null;
			cloneData = null;
		}
	}
	#endregion

	#region RunConverterInputMapping

	/// <summary>
	/// Produces a value by running another flow (the converter) synchronously. The converter's
	/// start data come from ConverterFlowMappings, and the converter must return exactly one
	/// output. When the converter flow's settings ask for it, results are cached per start data.
	/// </summary>
	[Writable]
	public sealed class RunConverterInputMapping : InputMappingBase, IComplexInputMapping, IElementLinkProvider, IFlowAwareMapping
	{
		private Log log = new Log(typeof(RunConverterInputMapping));

		/// <summary>
		/// Converter results kept as the converter flow's cache settings (ConverterFlowExtensionData)
		/// ask, each with its expiry. Saving those settings clears it.
		/// </summary>
		internal static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Tuple<object, DateTime>> extensionCache = new System.Collections.Concurrent.ConcurrentDictionary<string, Tuple<object, DateTime>>();

		/// <summary>
		/// Returns the cached result of the converter flow for these start data while it has not
		/// expired; a cached null sets returnNull. A miss returns null with returnNull false.
		/// </summary>
		protected object GetCachedValue(Flow f, Dictionary<string, object> startData, IDataConsumer consumer,
			FlowStateData currentData, DecisionsType expectedType, bool expectingArray,
			string valueName, object parentObject, out bool returnNull)
		{
			// Needed because a null return also signals a miss; this flag separates a cached null
			// from no entry.
			returnNull = false;
			ConverterFlowExtensionData settings;
			string key = GetCacheKey(f, startData, out settings);
			Tuple<object, DateTime> cached;
			// Entries whose expiry is not later than now count as misses, but they stay in the
			// dictionary until SetCachedValue overwrites them.
			if (key != null && extensionCache.TryGetValue(key, out cached) && cached.Item2 > DateUtilities.FastNow())
			{
				returnNull = cached.Item1 == null;
				return cached.Item1;
			}
			return null;
		}

		/// <summary>
		/// Keeps the result for the flow's cache timespan when the flow caches its outcomes.
		/// </summary>
		protected void SetCachedValue(Flow f, Dictionary<string, object> startData, IDataConsumer consumer,
			FlowStateData currentData, DecisionsType expectedType, bool expectingArray,
			string valueName, object parentObject, object value)
		{
			ConverterFlowExtensionData settings;
			string key = GetCacheKey(f, startData, out settings);
			if (key != null)
			{
				// The indexer overwrites any earlier entry, so the newest result wins. For
				// example, a CacheTimeSpan of five minutes makes the entry expire five minutes
				// after this run.
				extensionCache[key] = Tuple.Create(value, DateUtilities.FastNow().Add(settings.CacheTimeSpan));
			}
		}

		/// <summary>
		/// Flow id, then "|name=value" for each start value by name, plus the user for PerUser;
		/// null when the flow does not cache.
		/// </summary>
		private static string GetCacheKey(Flow f, Dictionary<string, object> startData, out ConverterFlowExtensionData settings)
		{
			settings = f?.Source?.ExtensionData as ConverterFlowExtensionData;
			if (settings == null || settings.CacheType == CachingType.None)
			{
				return null;
			}

			// Example: flow id "F1" with start data {b=2, a=null} gives "F1|a=novalue|b=2". With
			// PerUser the root user's account id is appended. Values enter the key through their
			// ToString text.
			System.Text.StringBuilder b = new System.Text.StringBuilder(f.Id);
			// Sorting by name makes the key independent of the order in which the start values
			// were added.
			foreach (var pair in startData.OrderBy(p => p.Key))
			{
				b.Append("|").Append(pair.Key).Append("=").Append(pair.Value ?? "novalue");
			}
			if (settings.CacheType == CachingType.PerUser)
			{
				b.Append("|").Append(UserContextHolder.GetRootUserContext().GetAccount().AccountID);
			}
			return b.ToString();
		}

		#region public RunConverterInputMapping()

		public RunConverterInputMapping() { }

		public override bool UsesData(string name)
		{
			if (ArrayUtilities.IsNotEmpty(SubMappings))
			{
				foreach (var m in SubMappings)
				{
					if (m.UsesData(name))
						return true;
				}
			}
			return false;
		}

		public override void ChangeDataName(string fromName, string toName)
		{
			if (ArrayUtilities.IsNotEmpty(this.SubMappings))
			{
				Array.ForEach(this.SubMappings, s => { s.ChangeDataName(fromName, toName); });
			}
		}

		#endregion

		#region public string ConverterFlowId { get; set; }
		/// <summary>
		/// The converter flow that will be run to produce the inputs.
		/// </summary>
		[WritableValue]
		public string ConverterFlowId { get; set; }
		#endregion

		#region public InputMapping[] ConverterFlowMappings { get; set; }
		/// <summary>
		/// The input mappings passed to the converter flow.
		/// </summary>
		[WritableValue]
		public IInputMapping[] ConverterFlowMappings { get; set; }
		#endregion

		#region object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, string valueName, object parentObject)
		public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, string valueName, object parentObject)
		{
			// The current engine is captured here and restored in finally, so the caller's engine
			// is current again even if the converter throws.
			FlowEngine previousEngine = FlowEngine.GetCurrentEngine(false);
			using (GetDebugContext(previousEngine, currentData, consumer))
			{
				try
				{
					var flow = FlowEngine.GetFlow(ConverterFlowId);

					Dictionary<string, object> startData = new Dictionary<string, object>();
					if (!ArrayUtilities.IsEmpty(this.ConverterFlowMappings))
					{
						log.Debug("getting flow start data from mappings");
						foreach (var m in this.ConverterFlowMappings)
						{
							// Only mappings that match one of the converter's declared inputs
							// contribute; the rest are ignored.
							var d = FlowUtilities.GetDataDescriptionForInput(flow.InputData, m);
							if (d != null)
							{
								// The sub-mapping gets the input's type and list flag but this
								// mapping's valueName and parentObject.
								object inputValue = m.GetInputValue(consumer, currentData, d.Type, d.IsList, valueName, parentObject);
								if (inputValue is AbstractDataReference)
								{
									// References are resolved to plain values, so both the flow
									// and the cache key see the actual value.
									inputValue = (inputValue as AbstractDataReference).GetValue();
								}
								startData[m.InputDataName] = inputValue;
							}
						}
					}

					bool returnNull = false;
					// The cache lookup has to follow the sub-mappings, because the key is built
					// from their values.
					object value = GetCachedValue(flow, startData, consumer, currentData, expectedType, expectingArray, valueName, parentObject, out returnNull);

					if (returnNull)
						return null;

					if (value != null)
					{
						return value;
					}

					FlowCompletedInstruction r = null;

					log.Debug("starting flow '{0}'", this.ConverterFlowId);

					Log.ActivityLogForExceptions("Running converter flow {0}", flow.Name);

					// With no start values the flow gets a new, empty FlowStateData.
					if (startData.Count == 0)
						r = FlowEngine.StartSyncFlow(flow, new FlowStateData());
					else
						r = FlowEngine.StartSyncFlow(flow, new FlowStateData(startData));

					Log.ActivityLogForExceptions("Done running converter flow {0}", flow.Name);

					// A result count other than one throws. A valid result is cached even when it
					// is null, which GetCachedValue later reports through returnNull.
					if (ArrayUtilities.IsEmpty(r.ResultData) || r.ResultData.Length > 1)
						throw new Exception("invalid flow return data. Flow must return one, and only one output data.");

					SetCachedValue(flow, startData, consumer, currentData, expectedType, expectingArray, valueName, parentObject, r.ResultData[0].OutputValue);

					return r.ResultData[0].OutputValue;
				}
				finally
				{
					FlowEngine.CurrentEngine = previousEngine;
				}
			}
		}
		#endregion

		/// <summary>
		/// An IStep consumer with a running engine gets a flow debug context for that engine's
		/// tracking id. An IRuleStep with a non-blank debugging id gets a rule debug context. All
		/// other consumers get a no-op disposable.
		/// </summary>
		private IDisposable GetDebugContext(FlowEngine currentEngine, FlowStateData currentData, IDataConsumer consumer)
		{
			IStep step = consumer as IStep;
			if (step != null && currentEngine != null)
			{
				return DebugFlowContext.CreateDebugContext(currentEngine.FlowTrackingID);
			}

			var rs = consumer as IRuleStep;
			if (rs != null)
			{
				string debugid = RuleEngine.DebuggingId;
				if (!String.IsNullOrWhiteSpace(debugid))
				{
					return DebugRuleContext.CreateDebugRuleContext(debugid);
				}
			}

			// return a dummy instance rather than have to do null checks everywhere.
			return new DummyDisposable();
		}

		#region public override string ToString()
		public override string ToString()
		{
			return this.GetFlowName() ?? "[converter]";
		}
		#endregion

		#region IInputMapping

		#region public IInputMapping[] SubMappings { get; }
		/// <summary>
		/// Exposes ConverterFlowMappings, so UsesData and ChangeDataName reach the converter's
		/// input mappings.
		/// </summary>
		public IInputMapping[] SubMappings
		{
			get
			{
				return this.ConverterFlowMappings;
			}
		}
		#endregion

		private string GetFlowName()
		{
			return null;
		}

		#endregion

		#region IElementLinkProvider
		/// <summary>
		/// Records the converter flow as a used element; a blank id yields null rather than an
		/// empty array.
		/// </summary>
		public ElementUsageData[] GetElementUsages()
		{
			return string.IsNullOrWhiteSpace(this.ConverterFlowId) ? null : new ElementUsageData[]
			{
				new ElementUsageData { ToEntityId = this.ConverterFlowId, Role = ElementUsageRole.ConverterFlow }
			};
		}
		#endregion

		#region IFlowAwareMapping
		/// <summary>
		/// The converter flow must be set and found; issues about it refer to ConverterFlowId. The
		/// mappings of the flow's declared inputs are checked against those inputs.
		/// </summary>
		public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
		{
			if (string.IsNullOrWhiteSpace(this.ConverterFlowId))
			{
				return new ValidationIssue[] { new ValidationIssue(this, "No converter flow selected.", string.Empty, BreakLevel.Fatal, nameof(ConverterFlowId)) };
			}

			Flow flow;
			// A lookup that throws becomes a single Fatal issue carrying the exception message,
			// and nothing further is checked.
			try
			{
				flow = FlowEngine.GetFlow(this.ConverterFlowId);
			}
			catch (Exception e)
			{
				return new ValidationIssue[] { new ValidationIssue(this, "Converter flow not found.", e.Message, BreakLevel.Fatal, nameof(ConverterFlowId)) };
			}

			List<ValidationIssue> issues = new List<ValidationIssue>();
			// Null ConverterFlowMappings count as none; mappings that match no declared input are
			// not validated.
			foreach (var m in this.ConverterFlowMappings ?? new IInputMapping[0])
			{
				var d = FlowUtilities.GetDataDescriptionForInput(flow.InputData, m);
				if (d != null)
				{
					issues.AddRange(step.GetMappingInvalidIssues(d, m));
				}
			}
			return issues.ToArray();
		}
		#endregion

		/// <summary>
		/// Dummy instance rather than have to do null checks everywhere.
		/// </summary>
		private class DummyDisposable : IDisposable
		{
			public void Dispose()
			{
			}
		}
	}
	#endregion

	#region ArrayInputMapping
	/// <summary>
	/// Builds a typed array whose element type is expectedType, with one element for each
	/// sub-mapping that returns a non-null value.
	/// </summary>
	[Writable]
	public sealed class ArrayInputMapping : InputMappingBase, IWritable, IFlowAwareMapping, IComplexInputMapping
	{

		#region public ArrayInputMapping()
		public ArrayInputMapping() { }
		#endregion

		#region public InputMapping[] SubMappings { get; set; }
		public IInputMapping[] SubMappings { get; set; }
		#endregion

		#region public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, Type expectedType, bool expectingArray, string valueName, object parentObject)
		public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, string valueName, object parentObject)
		{
			List<object> list = new List<object>();
			// Null sub-mappings are removed before evaluation.
			IInputMapping[] localsubmappings = (this.SubMappings ?? new IInputMapping[0]).Where(m => m != null).ToArray();
			if (!ArrayUtilities.IsEmpty(localsubmappings))
			{
				foreach (IInputMapping m in localsubmappings)
				{
					// Each sub-mapping is asked for a single element and gets the list being
					// filled as its parent object.
					object value = m.GetInputValue(consumer, currentData, expectedType, false, valueName, list);
					// Null results are left out, so three sub-mappings with one null result give a
					// two-element array.
					if (value == null)
					{
						continue;  // How to handle null values is undefined!
					}

					if (value is AbstractDataReference)
						value = (value as AbstractDataReference).GetValue();

					// A DynamicObject is checked by its declared data type and any other value by
					// its runtime type. One mismatch throws before the array is built.
					if (!(value is DynamicObject ? SelveNo.IsAssignableFrom(expectedType, (value as DynamicObject).GetDataType(true))
						: SelveNo.IsAssignableFrom(expectedType, value.GetType())))
					{
						throw new InvalidOperationException("A sub-mapping of the array builder returned invalid data.");
					}
					list.Add(value);
				}
			}
			try
			{
				// Every element is converted with SelveNo.ChangeType, passing a message format
				// with the value name, the parent type name and the index. Any failure here is
				// rethrown as an InvalidOperationException that wraps the original.
				Type elementType = expectedType.GetNativeType();
				Array returnValue = Array.CreateInstance(elementType, list.Count);
				// we can't do an AddRange since we need to change the type.
				for (int i = 0; i < list.Count; i++)
				{
					object item = list[i];
					returnValue.SetValue(SelveNo.ChangeType(item, expectedType, true, false,
						"ValueName {0}, ParentType {1}, Index {2}", valueName, parentObject == null ? "null" : parentObject.GetType().Name, i), i);
				}
				return returnValue;
			}
			catch (Exception e)
			{
				throw new InvalidOperationException("Could not convert all items to array element type.", e);
			}
		}
		#endregion

		public override bool UsesData(string name)
		{
			if (ArrayUtilities.IsNotEmpty(this.SubMappings))
			{
				foreach (var m in this.SubMappings)
				{
					if (m.UsesData(name))
						return true;
				}
			}
			return false;
		}

		public override void ChangeDataName(string fromName, string toName)
		{
			if (ArrayUtilities.IsNotEmpty(this.SubMappings))
			{
				Array.ForEach(this.SubMappings, s => { s.ChangeDataName(fromName, toName); });
			}
		}

		public void Read(ReadStream stream)
		{
			IInputMapping[] newMappings = null;
			// A missing "count" reads as 0 and gives an empty, non-null array; entries are read
			// from "item_0" through "item_{count-1}".
			int subMappingCount = stream.GetValue<int>("count", 0);
			if (subMappingCount == 0)
				newMappings = new IInputMapping[] { };
			else
			{
				newMappings = new IInputMapping[subMappingCount];
				for (int subMappingIndex = 0; subMappingIndex < subMappingCount; subMappingIndex++)
				{
					newMappings[subMappingIndex] = stream.GetValue<IInputMapping>(
					string.Format("item_{0}", subMappingIndex));
				}
			}
			this.SubMappings = newMappings;
		}

		public void Save(WriteStream stream)
		{
			IInputMapping[] mappings = this.SubMappings;
			// A null or empty list is saved as count 0 with no items, so it reads back as an empty
			// array.
			if (mappings == null || mappings.Length == 0)
				stream.Add("count", 0);
			else
			{
				stream.Add("count", mappings.Length);
				for (int subMappingIndex = 0; subMappingIndex < mappings.Length; subMappingIndex++)
				{
					IInputMapping subMapping = mappings[subMappingIndex];
					stream.Add(string.Format("item_{0}", subMappingIndex), subMapping);
				}
			}
		}

		#region IInputMapping

		#region public IInputValueValidationResult[] GetValidationIssues(IFlowStepWrapper step)
		public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
		{
			// Each sub-mapping is checked against a copy of mappedData with IsList cleared, that
			// is, against the element type. Without mappedData the result is null rather than an
			// empty array.
			if (mappedData != null)
			{
				DataDescription elementData = mappedData.CloneData();
				elementData.IsList = false;
				return (this.SubMappings ?? new IInputMapping[0]).Select(m => Extenders.GetMappingInvalidIssues(step, elementData, m))
					.ExpandLists().ToArray();
			}
			return null;
		}
		#endregion

		#endregion

		public override string ToString()
		{
			return string.Format("[{0} items]", (this.SubMappings ?? new IInputMapping[0]).Count());
		}
	}
	#endregion

	#region BuildDataInputMapping
	/// <summary>
	/// Returns an object of expectedType and assigns its writable members from sub-mappings,
	/// matching each sub-mapping to a member by InputDataName. Depending on
	/// OnlyCreateIfDoesNotExist, the object is either newly created or an existing one that is
	/// reused.
	/// </summary>
	[Writable]
	public class BuildDataInputMapping : InputMappingBase, IWritable, IFlowAwareMapping, IComplexInputMapping, IReadComplete
	{
		/// <summary>
		/// Set by Read when the stream lacks "mappingsConverted"; ReadComplete then rewrites
		/// NullInputMapping entries.
		/// </summary>
		bool convertOldMappings = false;

		public BuildDataInputMapping() { }

		public IInputMapping[] SubMappings { get; set; }

		/// <summary>
		/// When set, an existing non-null value is updated in place instead of being replaced by a
		/// new instance.
		/// </summary>
		[WritableValue]
		public bool OnlyCreateIfDoesNotExist { get; set; }

		[WritableValue]
		public string[] SelectedProperties { get; set; } // UNUSED!

		public override bool UsesData(string name)
		{
			if (ArrayUtilities.IsNotEmpty(this.SubMappings))
			{
				foreach (var m in this.SubMappings)
				{
					if (m.UsesData(name))
						return true;
				}
			}
			return false;
		}

		public override void ChangeDataName(string fromName, string toName)
		{
			if (ArrayUtilities.IsNotEmpty(this.SubMappings))
			{
				Array.ForEach(this.SubMappings, s => { s.ChangeDataName(fromName, toName); });
			}
		}

		public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, string valueName, object parentObject)
		{
			// Only writable, non-read-only members can be targets; a sub-mapping naming any other
			// member is skipped.
			DataDescription[] parentMemberData =
				DataUtilities.GetDataDescriptionsForType(expectedType, DataDescriptionType.Write);
			parentMemberData = (parentMemberData ?? new DataDescription[0]).Where(md => md != null && !md.IsReadOnly).ToArray();


			object result = null;

			// Without a parent, the existing value is read from flow data under valueName. With a
			// parent, it is read from the parent's member named valueName. A null result falls
			// through to CreateInstance.
			if (OnlyCreateIfDoesNotExist)
			{
				if (parentObject == null)
				{
					result = DataUtilities.GetValue(currentData, valueName, true);
				}
				else
				{
					DataMemberAccessor data = DataUtilities.GetDataMemberAccessor(parentObject.GetType(), valueName);
					if (data != null)
					{
						result = data.GetValue(parentObject);
					}
				}
			}

			if (result == null)
				result = DataUtilities.CreateInstance(expectedType, false);

			if (!ArrayUtilities.IsEmpty(this.SubMappings))
			{

				foreach (IInputMapping m in this.SubMappings)
				{
					// Ignore mappings leave their member as it is on the created or reused object.
					if (m is IgnoreInputMapping)
					{
						continue;
					}

					if (m == null)
					{
						continue;
					}

					DataDescription findType = FlowUtilities.GetDataDescriptionForInput(parentMemberData, m);
					if (findType == null)
					{
						continue;
					}

					// The object under construction is passed as the parent. A nested
					// BuildDataInputMapping with OnlyCreateIfDoesNotExist therefore reads this
					// object's member named findType.Name and updates it instead of replacing it.
					object r = m.GetInputValue(consumer, currentData, findType.Type, findType.IsList, findType.Name, result);

					if (r is AbstractDataReference)
					{
						r = (r as AbstractDataReference).GetValue();
					}

					// Only DynamicObject results, single or array, are converted to the member's
					// description; other values are assigned as returned.
					if (r is DynamicObject || r is DynamicObject[])
						r = SelveNo.ChangeType(r, findType, true, "Error converting {0} " + m.InputDataName);

					DataUtilities.SetValue(result, findType.Name, r);
				}
			}
			return result;
		}

		public void Read(ReadStream stream)
		{
			// Streams written without this marker need their NullInputMapping entries converted in
			// ReadComplete.
			if (!stream.ContainsValue("mappingsConverted"))
				this.convertOldMappings = true;

			IInputMapping[] newMappings = null;
			int subMappingCount = stream.GetValue<int>("count", 0);
			if (subMappingCount == 0)
				newMappings = new IInputMapping[] { };
			else
			{
				newMappings = new IInputMapping[subMappingCount];
				for (int subMappingIndex = 0; subMappingIndex < subMappingCount; subMappingIndex++)
				{
					newMappings[subMappingIndex] = stream.GetValue<IInputMapping>(
					string.Format("item_{0}", subMappingIndex));
				}
			}
			this.SubMappings = newMappings;
		}

		public void Save(WriteStream stream)
		{
			// Marks the stream so that reading it back skips the NullInputMapping conversion.
			stream.Add("mappingsConverted", true);
			IInputMapping[] mappings = this.SubMappings;
			if (mappings == null || mappings.Length == 0)
				stream.Add("count", 0);
			else
			{
				stream.Add("count", mappings.Length);
				for (int subMappingIndex = 0; subMappingIndex < mappings.Length; subMappingIndex++)
				{
					IInputMapping subMapping = mappings[subMappingIndex];
					stream.Add(string.Format("item_{0}", subMappingIndex), subMapping);
				}
			}
		}

		#region IInputMapping

		#region public IInputValueValidationResult[] GetValidationIssues(IFlowStepWrapper step)
		/// <summary>
		/// Also changes SubMappings: every writable member without a mapping gets an
		/// IgnoreInputMapping. With members A, B and C and a mapping only for A, Ignore entries for
		/// B and C are appended. Issues are then gathered only for mappings that name a writable
		/// member.
		/// </summary>
		public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
		{
			DataDescription[] membersData = DataUtilities.GetDataDescriptions(mappedData, DataDescriptionType.Write);
			membersData = (membersData ?? new DataDescription[0]).Where(md => md != null && !md.IsReadOnly).ToArray();

			string[] mappingNames = (this.SubMappings ?? new IInputMapping[0]).Select(m => m == null ? null : m.InputDataName).ToArray();
			IgnoreInputMapping[] mappings = membersData.Where(d => !mappingNames.Contains(d.Name)).Select(d => new IgnoreInputMapping() { InputDataName = d.Name }).ToArray();
			if (mappings != null && mappings.Length != 0)
			{
				List<IInputMapping> mappingsList = new List<IInputMapping>(this.SubMappings ?? new IInputMapping[0]);
				mappingsList.AddRange(mappings);
				this.SubMappings = mappingsList.ToArray();
			}

			return (this.SubMappings ?? new IInputMapping[0]).Where(m => m != null && membersData.Any(d => d.Name == m.InputDataName)).Select(m =>
				Extenders.GetMappingInvalidIssues(step, membersData.FirstOrDefault(d => d.Name == m.InputDataName), m)).ExpandLists().ToArray();
		}
		#endregion

		#endregion

		public override string ToString()
		{
			return "[edit mappings]";
		}

		/// <summary>
		/// Runs only when Read flagged older data. Each NullInputMapping becomes an
		/// IgnoreInputMapping with the same name; every other entry, including null ones, is kept
		/// in order.
		/// </summary>
		public void ReadComplete()
		{
			if (this.convertOldMappings)
			{
				List<IInputMapping> newMappings = new List<IInputMapping>();

				if (this.SubMappings != null)
				{
					foreach (var m in this.SubMappings)
					{
						if (m is NullInputMapping)
							newMappings.Add(new IgnoreInputMapping() { InputDataName = m.InputDataName });
						else
							newMappings.Add(m);
					}
				}
				this.SubMappings = newMappings.ToArray();
			}
		}
	}
	#endregion

	#region ComputeDateInputMapping

	/// <summary>
	/// Produces a DateTime by adding an offset to a base date or subtracting it, depending on
	/// ComputeType. The base date and offset each come from their own sub-mapping.
	/// </summary>
	[Writable]
	public sealed class ComputeDateInputMapping : InputMappingBase, IFlowAwareMapping, IComplexInputMapping
	{
		/// <summary>
		/// The base date defaults to a CurrentDateInputMapping, while the offset has no default and
		/// must be set before use.
		/// </summary>
		private IInputMapping _dateTimeMapping = new CurrentDateInputMapping();


		public ComputeDateInputMapping() { }

		#region override public bool UsesData(string name)
		public override bool UsesData(string name)
		{
			if (ArrayUtilities.IsNotEmpty(this.SubMappings))
			{
				foreach (var m in this.SubMappings)
				{
					if (m.UsesData(name))
						return true;
				}
			}
			return false;
		}

		public override void ChangeDataName(string fromName, string toName)
		{
			if (ArrayUtilities.IsNotEmpty(this.SubMappings))
			{
				Array.ForEach(this.SubMappings, s => { s.ChangeDataName(fromName, toName); });
			}
		}
		#endregion

		#region public ComputeDateType ComputeType { get; set; }
		[WritableValue]
		public ComputeDateType ComputeType { get; set; }
		#endregion

		#region public IInputMapping DateTimeMapping { get; set; }
		[WritableValue]
		public IInputMapping DateTimeMapping
		{
			get
			{
				return _dateTimeMapping;
			}
			set
			{
				_dateTimeMapping = value;
			}
		}
		#endregion

		#region public IInputMapping OffsetMapping { get; set; }
		[WritableValue]
		public IInputMapping OffsetMapping { get; set; }
		#endregion

		#region IInputMapping

		#region public object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType)
		public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, string valueName, object parentObject)
		{
			// Both sub-mappings are required; a missing one throws before either is evaluated.
			if (DateTimeMapping == null || OffsetMapping == null)
				throw new InvalidOperationException("Mapping not valid.");

			if (this.DateTimeMapping == null)
			{
				throw new Exception("base date time mapping not set");
			}
			if (this.OffsetMapping == null)
			{
				throw new Exception("offset mapping not set");
			}

			// The base date is requested as DateTime and the offset as TimeSpan, then both are
			// unboxed below. A sub-mapping that returns another type causes an
			// InvalidCastException.
			object baseDate = DateTimeMapping.GetInputValue(consumer, currentData, new QuameVex(typeof(DateTime)), false, valueName, parentObject);
			object offset = OffsetMapping.GetInputValue(consumer, currentData, new QuameVex(typeof(TimeSpan)), false, valueName, parentObject);

			if (baseDate == null)
			{
				throw new Exception("base date mapping returned a null");
			}

			if (offset == null)
			{
				throw new Exception("offset mapping returned a null");
			}

			DateTime sourceDate = (DateTime)baseDate;
			TimeSpan offsetTime = (TimeSpan)offset;

			// Only InFuture adds; every other ComputeType subtracts. A two-hour offset with
			// InFuture gives a time two hours after the base date.
			return (ComputeType == ComputeDateType.InFuture) ? sourceDate + offsetTime : sourceDate - offsetTime;


		}
		#endregion

		#region public IInputValueValidationResult[] GetValidationIssues(IFlowStepWrapper step)
		/// <summary>
		/// Each sub-mapping is validated against a synthetic description, "Start" of DateTime or
		/// "Offset" of TimeSpan, and each missing mapping adds its own Fatal issue.
		/// </summary>
		public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();

			if (DateTimeMapping == null)
				issues.Add(new ValidationIssue(this, "No mapping set for start date.", String.Empty, BreakLevel.Fatal));
			else
			{
				DataDescription d = new DataDescription(typeof(DateTime), "Start");
				issues.AddRange(Extenders.GetMappingInvalidIssues(step, d, DateTimeMapping));
			}

			if (OffsetMapping == null)
				issues.Add(new ValidationIssue(this, "No mapping set for offset.", String.Empty, BreakLevel.Fatal));
			else
			{
				DataDescription d = new DataDescription(typeof(TimeSpan), "Offset");
				issues.AddRange(Extenders.GetMappingInvalidIssues(step, d, OffsetMapping));
			}
			return issues.ToArray();
		}
		#endregion

		#endregion

		public override string ToString()
		{
			if (this.ComputeType == ComputeDateType.InFuture)
				return "[computed future date]";
			else
				return "[computed past date]";
		}

		/// <summary>
		/// Built anew on each read from whichever of the two mappings is non-null. With no setter,
		/// ChangeDataName acts on those mapping objects themselves.
		/// </summary>
		public IInputMapping[] SubMappings
		{
			get
			{
				List<IInputMapping> submappings = new List<IInputMapping>();

				if (this.DateTimeMapping != null)
					submappings.Add(this.DateTimeMapping);

				if (this.OffsetMapping != null)
					submappings.Add(this.OffsetMapping);

				return submappings.ToArray();
			}
		}
	}
	#endregion

}
