/*
 * Exposes a synchronous flow as a report data source. The flow's single list output decides the
 * report columns. GetData runs the flow and turns each list item into one row. Filter values and
 * the page context id live in the values dictionary, which is shared by the indexer, the Data
 * property, Read/Save, ProcessFilterValues and SharedFilters. GetEntityDelegation builds a
 * delegated type whose member names match the keys the indexer understands, so flow inputs can be
 * edited as properties. GetOutputType is not cached, so every column or data request reloads the
 * flow through GetFlow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Transactions;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Data.Common;
using TorveNor.Design.EntityActions;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// Built by InvokeFlowDataSourceFactory with the id, display name and categories of a
    /// registered reporting flow. The parameterless constructor leaves _flowId and _categories
    /// null.
    /// </summary>
    [Writable]
	public class InvokeFlowDataSource : AbstractCustomDataSource, IDelegatedEntity, ISpecifiedCategoryReportFilter, IReportFilterActionProvider, IPageContextAwareFilter, IProcessFilterValues, ISharedFilterProvider
	{
		#region Design time

		private static Log log = new Log("FlowStep");

		/// <summary>
		/// _flowId names the flow that GetFlow loads and that GetData runs through StartSyncFlow.
		/// </summary>
		[WritableValue] private string _flowId;
		[WritableValue] private readonly string[] _categories;

		public const string TYPE_NAME_COL = "report_type_name";
		public const string ID_COL = "report_id_name";
		public const string DATA_SOURCE_NAME = "DecisionsDataSourceName";
		public const string RUNTIME_BEHAVIOR = "DecisionsRuntimeBehavior";

        /// <summary>
        /// Holds the flow input values keyed by input name, plus the PageContextId entry. The Data
        /// setter replaces it with a fresh dictionary rather than null, so the other members can
        /// use it without a null check.
        /// </summary>
        private Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>
		/// Built on the first GetEntityDelegation call and reused by later calls on this instance.
		/// </summary>
		private Type delegateType = null;

		public InvokeFlowDataSource()
		{
		}

		public InvokeFlowDataSource(string flowId, string name, string[] categories)
		{
			_flowId = flowId;
			_categories = categories;
			Name = name;
		}

		/// <summary>
		/// Lists only value-type and string properties, each labelled with its name split by
		/// SplitCamelCaseString. ReportImageData properties are accepted by GetValidProperties and
		/// filled by GetData, but they are left out of this list.
		/// </summary>
		public override ReportFieldData[] ReportFields
		{
			get
			{
				List<ReportFieldData> ret = new List<ReportFieldData>();
				foreach (ReportFieldData rowProperty in GetRowProperties())
				{
                    if(rowProperty.DataType.IsValueType || rowProperty.DataType == typeof(string))
                    {
                        ReportFieldData reportFieldData = new ReportFieldData("data", rowProperty.Name, StringUtils.SplitCamelCaseString(rowProperty.Name), rowProperty.DataType);
                        ret.Add(reportFieldData);
                    }
				}
				return ret.ToArray();
			}
		}

        /// <summary>
        /// Loads the flow on every call. A missing flow raises a LoggedException instead of
        /// returning null.
        /// </summary>
        public Design.Flow.Flow GetFlow()
        {
            Design.Flow.Flow flow = FlowEngine.LoadFlowByID(_flowId, false);
            if (flow == null)
            {
                throw new LoggedException("could not find flow by " + _flowId);
            }
            
            return flow;
        }

        /// <summary>
        /// Enforces the reporting-flow shape at run time: exactly one outcome scenario, exactly one
        /// output on it, and that output a list. The type of that output is what GetValidProperties
        /// and GetData treat as the row type. ReportingFlowDataSource.RunFlowValidation reports the
        /// same conditions as issues at design time.
        /// </summary>
        private DecisionsType GetOutputType()
        {
            OutcomeScenarioData[] outcomeScenarios = GetFlow().OutcomeScenarios;
            if (outcomeScenarios == null || outcomeScenarios.Length != 1)
            {                
                throw new LoggedException("Only one outcome is allowed on reporting flows");
            }
            if (outcomeScenarios[0].OutputData == null || outcomeScenarios[0].OutputData.Length != 1)
            {
                throw new LoggedException("The outcome scenario on a flow must have only one outcome data");
            }
            if (!outcomeScenarios[0].OutputData[0].IsList)
            {
                throw new LoggedException("The outcome scenario data " + outcomeScenarios[0].OutputData[0].Name + " must be a list");
            }
            return outcomeScenarios[0].OutputData[0].Type;
        }

        private ReportFieldData[] GetRowProperties()
        {
            List<ReportFieldData> ret = new List<ReportFieldData>();
            foreach (KeyValuePair<string, Type> prop in GetValidProperties())
            {
                ret.Add(new ReportFieldData("data", prop.Key, prop.Value));
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Maps each readable property of the output type to a .NET type. Properties for which
        /// SelveNo.IsDynamicType returns true are skipped. Only non-list value types, strings and
        /// ReportImageData are kept. A null description array gives an empty result, and a repeated
        /// name keeps its last type.
        /// </summary>
        private Dictionary<string, Type> GetValidProperties()
        {
            Dictionary<string, Type> ret = new Dictionary<string, Type>();
            DecisionsType type = GetOutputType();
            if (type != null)
            {
                foreach (DataDescription prop in DataUtilities.GetDataDescriptionsForType(type, DataDescriptionType.Read) ?? new DataDescription[0])
                {
                    Type _type;
                    if (SelveNo.IsDynamicType(prop.Type, out _type))
                        continue;

                    if ((_type.IsValueType || _type == typeof(string) || _type == typeof(ReportImageData)) && !prop.IsList)
                    {
                        ret[prop.Name] = _type;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads the type-name and id columns, which GetData adds only for entity-backed output
        /// types. An empty value yields an empty array, and so does any exception, for example when
        /// the table has no such column.
        /// </summary>
        public EntityReportAction[] GetEntities(DataRow data)
        {
            try
            {
                string typeName = data[TYPE_NAME_COL] as string;
                string id = data[ID_COL] as string;

                if (String.IsNullOrEmpty(typeName) || String.IsNullOrEmpty(id))
                {
                    return new EntityReportAction[0];
                }

                return new EntityReportAction[]{new EntityReportAction(TypeUtilities.FindTypeByFullName(typeName), id)};
            }
            catch
            {
                return new EntityReportAction[0];
            }
        }

        public string[] GetKeyFields()
        {
            return new string[0];
        }

        /// <summary>
        /// Offered only while the report definition has no data sources or filters.
        /// </summary>
        public override bool Applies(ReportDefinition definition)
        {
            return !definition.HasDataSourcesOrFilters();
        }

        public override DataTable GetData(DataTable currentTable, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            Design.Flow.Flow flow = GetFlow();
            if (flow == null)
            {
                throw new LoggedException("flow not found");
            }
            // The table is named "data", the same table name that every ReportFieldData here
            // carries.
            DataTable dt = new DataTable("data");

            // Id columns are added only when an external entity fetcher exists for the output type
            // or the type derives from AbstractEntity. canDoId then decides whether the rows get
            // ids.
            BaseExternalPlatformEntityFetcher entityFetcher = null;
            Type outputType = TypeUtilities.FindTypeByFullName(GetOutputType().GetTypeName(), true);
            bool canDoId = false;
            if (outputType != null)
            {
                entityFetcher = PlatformEntityFetcher.Instance.GetObject(outputType) as BaseExternalPlatformEntityFetcher;
                if (entityFetcher != null)
                {
                    dt.Columns.Add(new DataColumn(TYPE_NAME_COL, typeof(string)));
                    dt.Columns.Add(new DataColumn(ID_COL, typeof(string)));
                    canDoId = entityFetcher.CanGetIdForEntity(outputType);
                }
                else if (outputType.IsSubclassOf(typeof(AbstractEntity)))
                {
                    dt.Columns.Add(new DataColumn(TYPE_NAME_COL, typeof(string)));
                    dt.Columns.Add(new DataColumn(ID_COL, typeof(string)));
                    canDoId = true;
                }
            }

            foreach (ReportFieldData rowProperty in GetRowProperties())
            {
                // DataColumn does not accept Nullable<T> as its type. A nullable property such as
                // int? therefore becomes an int column that allows DBNull.
                Type underType = Nullable.GetUnderlyingType(rowProperty.DataType);
                DataColumn col = new DataColumn(rowProperty.Name, underType ?? rowProperty.DataType);
                if (underType != null)
                {
                    col.AllowDBNull = true;
                }
                dt.Columns.Add(col);
            }

            // PageContextId and PageIndex are added first, and the zero-based pageIndex is sent
            // one-based: pageIndex 0 reaches the flow as PageIndex 1.
            List<DataPair> flowInput = new List<DataPair>();
            flowInput.Add(new DataPair(PAGE_CONTEXT_ID_PARAM_NAME, PageContextId));
            flowInput.Add(new DataPair(PAGE_INDEX_PARAM_NAME, (pageIndex+1)));
            if (flow.InputData != null && flow.InputData.Length > 0)
            {
                // Every declared flow input gets a pair, holding the value stored through the
                // indexer or an explicit null, so the flow receives a value for each of its
                // inputs.
                foreach (DataDescription input in flow.InputData)
                {
                    if (this[input.Name] == null)
                        flowInput.Add(new DataPair(input.Name, null));
                    else
                        flowInput.Add(new DataPair(input.Name, this[input.Name]));
                }
            }

            // Only ResultData[0] is read, because the flow is required to have a single list
            // output. A null result leaves the table with its columns but no rows, and a non-array
            // result is rejected.
            Design.Flow.Service.Execution.FlowCompletedInstruction flowResult = FlowEngine.StartSyncFlow(_flowId, flowInput.ToArray());
            object result = flowResult.ResultData[0].OutputValue;
            if (result != null)
            {
                if (!(result is Array))
                {
                   throw new LoggedException("result is not array");
                }
                
                // The same GetValidProperties call built the columns above, so every prop.Key here
                // names an existing column.
                Dictionary<string, Type> props = GetValidProperties();

                Array thinger = (result as Array);
                foreach (object item in thinger)
                {
                    DataRow dr = dt.Rows.Add();
                    dr.BeginEdit();
                    foreach (KeyValuePair<string, Type> prop in props)
                    {
                        // Null property values are written as DBNull.Value, because a DataRow does
                        // not take null for a column value.
                        object value = DataUtilities.GetValue(item, prop.Key, false, true);
                        if (value == null)
                        {
                            value = DBNull.Value;
                        }
                        dr[prop.Key] = value;
                    }

                    // With an external fetcher, the row gets the declared output type name and the
                    // fetcher's id, and only when that id is non-empty. For ORM entities, the row
                    // gets the item's runtime type name and its primary key. GetEntities later
                    // reads these columns back.
                    if (entityFetcher != null && canDoId)
                    {
                        string id = entityFetcher.GetIdForEntity(outputType, item);
                        if (!String.IsNullOrEmpty(id))
                        {
                            dr[TYPE_NAME_COL] = outputType.FullName;
                            dr[ID_COL] = id;
                        }
                    }
                    else if (canDoId && item is AbstractEntity)
                    {
                        dr[TYPE_NAME_COL] = item.GetType().FullName;
                        dr[ID_COL] = (item as BaseORMEntity).GetPrimaryKeyValue(false);
                    }
                    dr.EndEdit();
                }
            }

            return dt;
        }

        /// <summary>
        /// The delegated type starts with two fixed members, DATA_SOURCE_NAME and RUNTIME_BEHAVIOR,
        /// which the indexer maps to Name and RuntimeBehavior. It then gets one member per flow
        /// input except PageContextId. A fresh GUID is appended to the flow name so each built type
        /// name is unique, and invalid characters are stripped to keep it a valid identifier.
        /// </summary>
        public object GetEntityDelegation()
        {
            if (delegateType == null)
            {
                Design.Flow.Flow flow = GetFlow();

                List<DelegatedMember> props = new List<DelegatedMember>();

                DelegatedMember nameField = new DelegatedMember { Name = DATA_SOURCE_NAME, DataType = typeof(string), Attributes = new List<string>() };
				nameField.Attributes.Add("TorveNor.Design.Report.Service.Attributes.NoRuntimeEditable");
				nameField.Attributes.Add("TorveNor.Design.Properties.PropertyClassificationAttribute(0, \"Name\", \"General\")");
                props.Add(nameField);

                DelegatedMember behaviorField = new DelegatedMember { Name = RUNTIME_BEHAVIOR, DataType = typeof(RuntimeFilterBehavior), Attributes = new List<string>() };
				behaviorField.Attributes.Add("TorveNor.Design.Report.Service.Attributes.NoRuntimeEditable");
				behaviorField.Attributes.Add("TorveNor.Design.Properties.PropertyClassificationAttribute(0, \"Runtime Behavior\", \"Settings\")");
                props.Add(behaviorField);

				// Every remaining input must be a QuameVex so it can become a native property
				// type. A null input entry, or an input of any other type, aborts the build with a
				// LoggedException.
				if (flow.InputData != null)
                foreach (DataDescription data in flow.InputData)
                {
                    if (data == null)
                    {
                        throw new LoggedException("Flow property is null, please fix the flow");
                    }
                    if (data.Name == PAGE_CONTEXT_ID_PARAM_NAME)
                    {
                        continue;
                    }

                    List<string> attributes = new List<string>();
                    attributes.Add("TorveNor.Design.Properties.PropertyClassification(new string[] {\"Settings\", \"Configuration\"})");
                    if (!(data.Type is QuameVex))
                        throw new LoggedException($"Input Property {data.Name} must be a simple value type to be used as a data source.");
                    props.Add(new DelegatedMember { Name = data.Name, DataType = (data.Type as QuameVex).ToNativeType(), Attributes = attributes });
                }

                delegateType = DelegatedEntityHelper.BuildDelegatedType(StringUtils.StripInvalidCharactersFromLanguageName(flow.Name + Guid.NewGuid().ToString("N")), props.ToArray());
            }
            return DelegatedEntityHelper.BuildDelegate(delegateType, this);
        }

        /// <summary>
        /// The getter returns a snapshot of values as pairs. The setter replaces the whole
        /// dictionary, skips pairs with a null name, and lets a later pair override an earlier one
        /// with the same name.
        /// </summary>
        protected DataPair[] Data
        {
            get
            {
                List<DataPair> pairs = new List<DataPair>();
                foreach (string key in values.Keys)
                {
                    pairs.Add(new DataPair(key, values[key]));
                }
                return pairs.ToArray();
            }
            set
            {
                values = new Dictionary<string, object>();
                if (value != null)
                {
                    foreach (DataPair pair in value)
                    {
                        if (pair.Name != null)
                        {
                            values[pair.Name] = pair.OutputValue;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// These names must match the inputs that ReportingFlowDataSource.ProcessInputDeclaration
		/// adds to reporting flows.
		/// </summary>
		internal const string PAGE_CONTEXT_ID_PARAM_NAME = "PageContextId";
		internal const string PAGE_INDEX_PARAM_NAME = "PageIndex";

		/// <summary>
		/// DATA_SOURCE_NAME and RUNTIME_BEHAVIOR are routed to Name and RuntimeBehavior and are
		/// never stored in values. Any other name reads null when absent and is stored on set.
		/// </summary>
		[TorveNor.Design.Properties.PropertyHidden]
        public object this[string name]
        {
            get
            {
                if (name == DATA_SOURCE_NAME)
                {
                    return Name;
                }
                else if (name == RUNTIME_BEHAVIOR)
                {
                    return RuntimeBehavior;
                }
                else if (values.ContainsKey(name))
                {
                    return values[name];
                }
                return null;
            }
            set
            {
                if (name == DATA_SOURCE_NAME)
                {
                    Name = value as string;
                    return;
                }
                if (name == RUNTIME_BEHAVIOR)
                {
                    RuntimeBehavior = (RuntimeFilterBehavior) value;
                    return;
                }
                values[name] = value;
            }
        }

        /// <summary>
        /// Reads the one-based entries values_1 to values_N that Save writes and adds each
        /// deserialized pair to values. Absent or null entries are skipped. Without values_Count
        /// the dictionary is left as it is.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);

            if (stream.ContainsValue("values_Count"))
            {
                int valueCount = stream.GetValue<int>("values_Count");
                for (int i = 0; i < valueCount; i++)
                {
                    if (stream.ContainsValue($"values_{(i + 1)}") && stream.GetValue<byte[]>($"values_{(i + 1)}") != null)
                    {
                        DataPair pair = (ObjectGraphSerializer.Deserialize(stream.GetValue<byte[]>($"values_{(i + 1)}"), ReferenceUpdatePolicy.ForceUpdate) as DataPair);
                        values.Add(pair.Name, pair.OutputValue);
                    }
                }
            }
        }

        /// <summary>
        /// Writes nothing extra when values is empty. With two entries it writes values_Count as 2,
        /// then values_1 and values_2, each holding a serialized DataPair.
        /// </summary>
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            if (values != null && values.Count > 0)
            {
                stream.Add("values_Count", values.Count);
                int i = 0;
                foreach (KeyValuePair<string, object> pair in values)
                {
                    stream.Add($"values_{(i + 1)}", ObjectGraphSerializer.Serialize(new DataPair(pair.Key, pair.Value)));
                    i++;
                }
            }
        }

        /// <summary>
        /// Takes values from other filters only while IsSharingValue is set. A name such as
        /// "Region.Value" is cut to "Region" before it is stored. A name that becomes empty, such
        /// as ".Value", is ignored.
        /// </summary>
        public void ProcessFilterValues(DataPair[] dps)
        {
            if (!IsSharingValue)
            {
                return;
            }

            foreach (DataPair datapair in dps)
            {
                string name = datapair.Name;
                if (name.Contains(".Value"))
                    name = name.Split(new string[] { ".Value" }, StringSplitOptions.None)[0];

                if (!String.IsNullOrEmpty(name))
                {
                    values[name] = datapair.OutputValue;
                }
            }
        }

		public string[] Category
		{
			get
			{
				return _categories;
			}
		}

		/// <summary>
		/// Stored in values under the PageContextId key, so Save writes it, GetData passes it to
		/// the flow and SharedFilters lists it like any filter value. A non-string stored value
		/// reads as null.
		/// </summary>
		public string PageContextId
		{
			get
			{
				if (!values.ContainsKey(PAGE_CONTEXT_ID_PARAM_NAME))
				{
					return null;
				}
				return values[PAGE_CONTEXT_ID_PARAM_NAME] as string;
			}
			set
			{
				values[PAGE_CONTEXT_ID_PARAM_NAME] = value;
			}
		}

		/// <summary>
		/// Shares the names of all stored values, including PageContextId when it is set, and
		/// shares none while IsSharingValue is false.
		/// </summary>
		public string[] SharedFilters
		{
            get
            {
                if (IsSharingValue)
                {
                    return this.Data.Select(s => s.Name).ToArray();
                }
                return new string[0];
            }
		}

		#endregion
	}
}
