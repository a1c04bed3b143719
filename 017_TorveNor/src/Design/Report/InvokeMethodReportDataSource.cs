/*
 * Exposes the array returned by a method as a report data table, finding the method by reflection
 * from stored assembly, class and method names. GetMethodInfo resolves and caches the method, and
 * checks that it returns an array of non-string reference elements. GetRowProperties, ReportFields
 * and GetData all build their columns from that element type's value-typed, string and
 * ReportImageData properties. Method arguments come from a name-keyed value store, reached through
 * the indexer, which GetEntityDelegation exposes as a generated type and which Read, Save and Data
 * persist. When the element type has an external entity fetcher or derives from AbstractEntity,
 * each row also carries a type name and id, which GetEntities turns back into entity actions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace TorveNor.Design.Report
{
    [Writable()]
    public class InvokeMethodReportDataSource : AbstractCustomDataSource, IDelegatedEntity, IReportFilterActionProvider
    {
        /// <summary>
        /// Assembly, class and method names are persisted so the method can be found again by
        /// reflection after the source is reloaded.
        /// </summary>
        [WritableValue()]
        string assemblyName;
        [WritableValue()]
        string className;
        [WritableValue()]
        string methodName;

        /// <summary>
        /// Cache of the resolved method; it is not persisted, so GetMethodInfo rebuilds it on first
        /// use after loading.
        /// </summary>
        MethodInfo methodInfo = null; 

        /// <summary>
        /// Column names shared by GetData, which fills them, and GetEntities, which reads them back
        /// from a row.
        /// </summary>
        public const string TYPE_NAME_COL = "report_type_name";
        public const string ID_COL = "report_id_name";
        /// <summary>
        /// Returns the cached method when present; otherwise it looks the type up by full name,
        /// loading the stored assembly and retrying if the first lookup fails. With one public
        /// method of that name, that method is taken; with several, the stored parameter signature
        /// picks the overload, or the first one found is taken when no signature is stored. Returns
        /// null when the type, assembly or method can't be found, and throws LoggedException when
        /// the chosen method's return type is unusable.
        /// </summary>
        private MethodInfo GetMethodInfo()
        {
            if (methodInfo != null)
            {
                // A cached method may have been set before the signature field was filled, so the
                // signature is computed here before returning.
                if(parmSignature == null)
                {
                    parmSignature = GetParmString(methodInfo);
                }
                return methodInfo;
            }

            // First attempt without loading anything; the stored assembly is loaded only if this
            // finds nothing.
            Type type = TypeUtilities.FindTypeByFullName(className, false);

            if(type == null)
            {
                if(assemblyName != null)
                {
                    log.Debug("loading assembly '{0}'", new object[] { assemblyName });
                    try
                    {
                        // Loading the assembly makes its types visible to the second lookup; any
                        // failure in the load or the lookup is logged and ends the search with
                        // null, leaving nothing cached.
                        Assembly.Load(assemblyName);
                        type = TypeUtilities.FindTypeByFullName(className, true);
                    }
                    catch
                    {
                        log.Warn("assembly '{0}' was not loaded", new object[] { assemblyName });
                        return null;
                    }
                }
                if(type == null)
                {
                    log.Warn("could not find type: {0}", new object[] { className });
                    return null;
                }
            }
            // Only the public methods returned by GetMethods are considered, matched by exact
            // name.
            MethodInfo[] matches = type.GetMethods()
                .Where(m => m.Name == methodName).ToArray();
            if(matches == null || matches.Length == 0)
            {
                log.Warn("could not find method on type [{0}] method name: {1}", new object[] { className, methodName });
            }
            else if (matches.Length == 1)
            {
                methodInfo = matches[0];
            }
            else
            {
                // With overloads and a stored signature, only a method whose GetParmString output
                // equals it is accepted, so if none matches, methodInfo stays null.
                foreach(MethodInfo m in type.GetMethods())
                {
                    if(m.Name == methodName)
                    {
                        if(!String.IsNullOrWhiteSpace(parmSignature))
                        {
                            if(GetParmString(m) == parmSignature)
                            {
                                methodInfo = m;
                                break;
                            }
                        }
                        else
                        {
                            methodInfo = m;
                            break;
                        }
                    }
                }
            }

            // The result must be an array whose element type is a non-string reference type, since
            // that type's properties become the table columns; a class array passes, while int[],
            // string[] or a void method throw.
            if(methodInfo != null)
            {
                if(methodInfo.ReturnType == typeof(DBNull) ||
                    methodInfo.ReturnType == typeof(void))
                {
                    throw new LoggedException(methodInfo.Name + " does not return a value");
                }
                else if(!methodInfo.ReturnType.IsArray)
                {
                    throw new LoggedException(methodInfo.Name + " must be an array");
                }
                else if(methodInfo.ReturnType.GetElementType().IsValueType ||
                    methodInfo.ReturnType.GetElementType() == typeof(string))
                {
                    throw new LoggedException(methodInfo.Name + " cannot be a value type or string");
                }
            }

            // Record the chosen method's signature so later lookups pick the same overload.
            if(parmSignature == null && methodInfo != null)
            {
                parmSignature = GetParmString(methodInfo);
            }
            return methodInfo;
        }

        /// <summary>
        /// Turns a row produced by GetData back into an entity action using its type name and id
        /// columns. A row missing either value gives an empty array, and so does any exception from
        /// reading the columns or finding the type, instead of an error.
        /// </summary>
        public EntityReportAction[] GetEntities(DataRow data)
        {
            try
            {
                string className = data[TYPE_NAME_COL] as string;
                string id = data[ID_COL] as string;
                if(String.IsNullOrEmpty(className) || String.IsNullOrEmpty(id))
                {
                    return new EntityReportAction[0];
                }

                return new EntityReportAction[] { new EntityReportAction(
                        TypeUtilities.FindTypeByFullName(className, true), id) };
            }
            catch
            {
                return new EntityReportAction[0];
            }
        }


        /// <summary>
        /// No key fields are reported; this source returns an empty list.
        /// </summary>
        public string[] GetKeyFields()
        {
            return new string[0];
        }

        /// <summary>
        /// Builds a comma-joined list of parameter type names used to tell overloads apart; for
        /// example, (string name, int count) gives "String,Int32", and a method with no parameters
        /// gives "NoParms". For array parameters, "[]" is appended to the type's Name.
        /// </summary>
        public static string GetParmString(MethodInfo mi)
        {
            List<string> names = new List<string>();
            foreach(ParameterInfo pi in mi.GetParameters())
            {
                if(pi.ParameterType.IsArray)
                {
                    names.Add(pi.ParameterType.Name + "[]");
                }
                else
                {
                    names.Add(pi.ParameterType.Name);
                }
            }
            if(names.Count == 0)
            {
                return "NoParms";
            }
            else
            {
                return String.Join(",", names.ToArray());
            }
        }

        private static Log log = new Log("FlowStep");

        public InvokeMethodReportDataSource()
        {
            

        }

        /// <summary>
        /// Captures what GetMethodInfo needs to find this exact method again: its name, the
        /// declaring type's full name, that type's assembly full name and its parameter signature.
        /// </summary>
        public InvokeMethodReportDataSource(MethodInfo method)
        {
            methodName = method.Name;
            assemblyName = method.DeclaringType.Assembly.FullName;
            className = method.DeclaringType.FullName;
            parmSignature = GetParmString(method);
        }

        /// <summary>
        /// One field per row property, in table "data", named after the property and titled with
        /// its camel-case name split into words.
        /// </summary>
        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> fields = new List<ReportFieldData>();
                foreach(PropertyInfo p in GetRowProperties())
                {
                    // GetRowProperties has already applied this same filter, so each property it
                    // returns passes.
                    if(p.PropertyType.IsValueType || 
                        p.PropertyType == typeof(String) ||
                        p.PropertyType == typeof(ReportImageData))
                    {
                        ReportFieldData data = new ReportFieldData("data", p.Name, p.Name.SplitCamelCaseString(false), p.PropertyType);
                        fields.Add(data);
                    }
                }
                return fields.ToArray();
            }
        }

        /// <summary>
        /// Lists the public properties of the method's array element type whose values can go into
        /// a row: value types, strings and ReportImageData. Returns an empty array when no method
        /// is resolved.
        /// </summary>
        private PropertyInfo[] GetRowProperties()
        {
            MethodInfo mi = GetMethodInfo();
            List<PropertyInfo> results = new List<PropertyInfo>();
            if(mi != null)
            {
                foreach(PropertyInfo info in mi.ReturnType.GetElementType().GetProperties())
                {
                    if(info.PropertyType.IsValueType || 
                        info.PropertyType == typeof(String) ||
                        info.PropertyType == typeof(ReportImageData))
                    {
                        results.Add(info);
                    }
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// This source can only be added to a report that has no data sources or filters yet.
        /// </summary>
        public override bool Applies(ReportDefinition definition)
        {
            return !definition.HasDataSourcesOrFilters();
        }

        /// <summary>
        /// Resolves the method, builds the table's columns, invokes the method once with arguments
        /// taken from the stored values, and adds one row per array element. A null result gives a
        /// table with columns but no rows.
        /// </summary>
        public override DataTable GetData(DataTable currentTable, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            MethodInfo methodInfo = GetMethodInfo();
            if(methodInfo == null)
            {
                throw new LoggedException("no method found");
            }

            // The type and id columns are added before the property columns, so each row's
            // ItemArray leaves those leading columns empty before the property values.
            DataTable table = new DataTable("data");
            TorveNor.ServiceLayer.BaseExternalPlatformEntityFetcher fetcher = null;
            Type type = methodInfo.ReturnType.GetElementType();
            bool idAccessAvalaible = false;
            if(type != null)
            {
                // An external fetcher registered for the element type supplies ids; otherwise
                // AbstractEntity subclasses supply their own primary key. In both cases the type
                // and id columns are added first, ahead of the property columns.
                fetcher = TorveNor.ServiceLayer.PlatformEntityFetcher.Instance.GetObject(type) as
                    TorveNor.ServiceLayer.BaseExternalPlatformEntityFetcher;
                if(fetcher != null)
                {
                    table.Columns.Add(new DataColumn(TYPE_NAME_COL, typeof(string)));
                    table.Columns.Add(new DataColumn(ID_COL, typeof(string)));
                    // With a fetcher, ids are written only when it reports that it can produce
                    // them for this type.
                    idAccessAvalaible = fetcher.CanGetIdForEntity(type);
                }
                else if(type.IsSubclassOf(typeof(AbstractEntity)))
                {
                    table.Columns.Add(new DataColumn(TYPE_NAME_COL, typeof(string)));
                    table.Columns.Add(new DataColumn(ID_COL, typeof(string)));
                    idAccessAvalaible = true;
                }
            }

            object instance = null;
            if(!methodInfo.IsStatic)
            {
                // Instance methods are called on a new object made with the declaring type's
                // public parameterless constructor.
                instance = Activator.CreateInstance(methodInfo.DeclaringType);
            }
            List<object> parms = new List<object>();
            if(methodInfo.GetParameters() != null && methodInfo.GetParameters().Length > 0)
            {
                // Each argument is looked up by parameter name through the indexer, so stored
                // values must use the method's parameter names; missing ones are passed as null.
                foreach(ParameterInfo info in methodInfo.GetParameters())
                {
                    if(this[info.Name] == null)
                    {
                        parms.Add(null);
                    }
                    else
                    {
                        parms.Add(this[info.Name]);
                    }
                }
            }

            foreach(PropertyInfo pi in GetRowProperties())
            {
                // Types a DataColumn stores directly keep their type; any other type gets a column
                // added by name only, which DataTable types as string.
                if(IsColumnTypeValid(pi.PropertyType))
                {
                    table.Columns.Add(pi.Name, pi.PropertyType);
                }
                else
                {
                    table.Columns.Add(pi.Name);
                }
            }

            // An exception thrown by the invoked method arrives wrapped in
            // TargetInvocationException and is not caught here.
            object result = methodInfo.Invoke(instance, parms.ToArray());
            if(result != null)
            {
                if(!(result is Array))
                {
                    throw new LoggedException("result is not array");
                }
                else
                {
                    // BeginLoadData suspends notifications, index maintenance and constraints
                    // until EndLoadData, for the bulk add below.
                    table.BeginLoadData();
                    PropertyInfo[] propertyInfos = GetRowProperties();
                    foreach(object item in (result as Array))
                    {
                        var row = table.NewRow();
                        List<object> rowObjects = new List<object>();
                        // For example, with a fetcher and three row properties the table has five
                        // columns, so two nulls are added for the type and id columns, followed by
                        // the three property values.
                        for(int i = propertyInfos.Length; i < table.Columns.Count; i++)
                        {
                            rowObjects.Add(null);
                        }
                        foreach(PropertyInfo info in propertyInfos)
                        {
                            // Values are read in the same order in which GetRowProperties produced
                            // the columns, which keeps each value aligned with its column.
                            object propertyValue = info.GetValue(item, new object[] { });
                            rowObjects.Add(propertyValue);
                        }
                        row.ItemArray = rowObjects.ToArray();

                        // Fetcher ids are written only when non-empty; otherwise the type and id
                        // cells stay null, which GetEntities treats as no entity.
                        if(fetcher != null && idAccessAvalaible)
                        {
                            string idValue = fetcher.GetIdForEntity(type, item);
                            if(!String.IsNullOrEmpty(idValue))
                            {
                                row[TYPE_NAME_COL] = type.FullName;
                                row[ID_COL] = idValue;
                            }
                        }
                        else if(idAccessAvalaible && item is TorveNor.ServiceLayer.AbstractEntity)
                        {
                            row[TYPE_NAME_COL] = item.GetType().FullName;
                            row[ID_COL] = (item as BaseORMEntity).GetPrimaryKeyValue(false);
                        }
                        
                        table.Rows.Add(row);
                    }
                    table.EndLoadData();
                }
            }

            return table;
        }

        /// <summary>
        /// True for the types that GetData gives a column of their own type; for any other type it
        /// adds a column by name only.
        /// </summary>
        private static bool IsColumnTypeValid(Type type)
        {
            return
                type == typeof(Boolean) ||
                type == typeof(Byte) ||
                type == typeof(Char) ||
                type == typeof(DateTime) ||
                type == typeof(Decimal) ||
                type == typeof(Double) ||
                type == typeof(Guid) ||
                type == typeof(Int16) ||
                type == typeof(Int32) ||
                type == typeof(Int64) ||
                type == typeof(SByte) ||
                type == typeof(Single) ||
                type == typeof(String) ||
                type == typeof(TimeSpan) ||
                type == typeof(UInt16) ||
                type == typeof(UInt32) ||
                type == typeof(UInt64);
        }



        /// <summary>
        /// Generated type, built once per instance from the resolved method's parameters and reused
        /// on later calls.
        /// </summary>
        Type delegateType = null;


        /// <summary>
        /// On first use, builds a type with a string Name member plus one member per method
        /// parameter, matching its name and type. It then returns what BuildDelegate makes from
        /// that type and this source. These member names match the indexer keys that GetData reads
        /// as method arguments.
        /// </summary>
        public object GetEntityDelegation()
        {
            if(delegateType == null)
            {
                MethodInfo info = GetMethodInfo();
                List<ServiceLayer.DelegatedMember> members = new List<ServiceLayer.DelegatedMember>();
                members.Add(new ServiceLayer.DelegatedMember()
                {
                    Name = "Name",
                    DataType = typeof(string)
                });

                foreach(ParameterInfo pInfo in info.GetParameters())
                {
                    members.Add(new ServiceLayer.DelegatedMember()
                    {
                        Name = pInfo.Name, 
                        DataType = pInfo.ParameterType 
                    });
                }

                delegateType = ServiceLayer.DelegatedEntityHelper.BuildDelegatedType(info.Name, members.ToArray());
            }

            return ServiceLayer.DelegatedEntityHelper.BuildDelegate(delegateType, this);
        }

        /// <summary>
        /// Persisted view of the argument store: reading copies each entry into a DataPair.
        /// Assigning replaces the whole store with each pair's OutputValue keyed by Name, and
        /// assigning null gives an empty store.
        /// </summary>
        [WritableValue()]
        protected ServiceLayer.Services.ContextData.DataPair[] Data
        {
            get
            {
                List<ServiceLayer.Services.ContextData.DataPair> results = new List<ServiceLayer.Services.ContextData.DataPair>();
                foreach(string key in values.Keys)
                {
                    results.Add(new ServiceLayer.Services.ContextData.DataPair(key, values[key]));
                }
                return results.ToArray();
            }
            set
            {
                values = new Dictionary<string, object>();
                if(value != null)
                {
                    foreach(TorveNor.ServiceLayer.Services.ContextData.DataPair pair in value)
                    {
                        values[pair.Name] = pair.OutputValue;
                    }
                }
            }
        }

        Dictionary<string, object> values = new Dictionary<string, object>();


        /// <summary>
        /// Persisted overload signature from GetParmString, which GetMethodInfo uses to choose
        /// among methods with the same name.
        /// </summary>
        [WritableValue]
        private string parmSignature;


        /// <summary>
        /// Named access to method arguments: "Name" maps to the Name property and every other key
        /// to the value store, with absent keys reading as null.
        /// </summary>
        public object this[string name]
        {
            get
            {
                if(name == "Name")
                {
                    return Name;
                }
                if(values.ContainsKey(name))
                {
                    return values[name];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if(name == "Name")
                {
                    Name = value as String;
                    return;
                }
                values[name] = value;
            }
        }

        /// <summary>
        /// Copies the stored "values" pairs into the current store, skipping pairs whose
        /// OutputValue is null; existing entries not in the stream are kept.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            foreach(TorveNor.ServiceLayer.Services.ContextData.DataPair pair in
                stream.GetValue<TorveNor.ServiceLayer.Services.ContextData.DataPair[]>("values"))
            {
                if(pair.OutputValue != null)
                {
                    values[pair.Name] = pair.OutputValue;
                }
            }
        }

        /// <summary>
        /// Writes the whole value store under "values", the key that Read expects.
        /// </summary>
        public override void Save(WriteStream stream)
        {
            List<ServiceLayer.Services.ContextData.DataPair> pairs = new List<ServiceLayer.Services.ContextData.DataPair>();
            if(values != null)
            {
                foreach(string key in values.Keys)
                {
                    pairs.Add(new ServiceLayer.Services.ContextData.DataPair(key, values[key]));
                }
            }

            stream.Add("values", pairs.ToArray());
        }


    }
}
