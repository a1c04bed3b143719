/*
 * Holds a HubSpot record's properties as a name-to-value dictionary, filled by the setters or from
 * a row's "properties" cell, where each property is a nested dictionary whose "value" entry is
 * taken. GetJson turns the entries, minus any names a subclass lists as read-only, into a
 * {"properties": [...]} body, and FormatPropertyForJSON writes each entry under the subclass's
 * PropertyIndicator key. The ICustomTypeDescriptor members expose each dictionary key as a
 * property through DecisionsPropertyDescriptor. Its get and set go back through GetPropertyByName
 * and SetProperty, so one dictionary feeds JSON output, object description and property binding.
 */
using TorveNor;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Decisions.HubSpot.DataTypes
{
    [DataContract]
    public abstract class HubSpotDataType : IObjectDumpDescribeMe, ICustomTypeDescriptor
    {
        private static Log LOG = new Log("HubSpot");


        /// <summary>
        /// Single store for every property value, keyed by property name. A null value stays as an
        /// entry, so it is still written as null in JSON and still listed by GetProperties, typed
        /// as object.
        /// </summary>
        protected Dictionary<string, object> _data;
        private static string HUBSPOT_PROPERTIES_FIELD = "properties";

        public HubSpotDataType()
        {
            this._data = new Dictionary<string, object>();
        }

        /// <summary>
        /// Copies each name from the row's properties cell together with its extracted value, and a
        /// row without that cell gives an empty record. The names are the keys of one dictionary,
        /// so Add never sees the same name twice.
        /// </summary>
        public HubSpotDataType(DynamicDataRow eachRecord)
        {
            this._data = new Dictionary<string, object>();
            foreach (string eachProp in GetPropertyNames(eachRecord))
            {
                this._data.Add(eachProp, GetRawProperty(eachRecord, eachProp));
            }
        }

        /// <summary>
        /// Builds a new array of name/value pairs on each read, in the dictionary's enumeration
        /// order.
        /// </summary>
        public DataPair[] Properties
        {
            get
            {
                List<DataPair> setProps = new List<DataPair>();
                foreach (string eachKey in this._data.Keys)
                    setProps.Add(new DataPair(eachKey, this._data[eachKey]));
                return setProps.ToArray();
            }
        }

        /// <summary>
        /// Example: entries name = "Ann" and age = 42 with no read-only names give { "properties":
        /// [{"property": "name", "value": "Ann"},{"property": "age", "value": 42}] }, and an empty
        /// dictionary gives { "properties": [] }.
        /// </summary>
        public virtual string GetJson()
        {
            List<string> setProperties = new List<string>();
            // Names returned by GetReadOnlyProperties are left out of the body, so a subclass can
            // keep fields it must not send out of the request.
            List<string> readOnlyProperties = new List<string>(GetReadOnlyProperties());

            foreach (string eachKey in _data.Keys)
            {
                if (!readOnlyProperties.Contains(eachKey))
                    setProperties.Add( FormatPropertyForJSON(eachKey, this._data[eachKey]));
            }
            return "{ \"properties\": ["+ string.Join(",", setProperties.ToArray()) +
                "] }";
        }

        /// <summary>
        /// Strings are quoted and escaped; booleans are written as true/false and any other value
        /// is written with invariant-culture formatting. For example name "age", value 42 gives
        /// {"property": "age", "value": 42}, and a null value is written as null.
        /// </summary>
        internal string FormatPropertyForJSON(string name, object value)
        {
            if(value is string)
                return "{\"" + PropertyIndicator() + "\": \"" + EscapeJsonString(name) + "\", \"value\": \"" + EscapeJsonString((string)value) + "\"}";
            else
            {
                // Bool is tested before Convert.ToString, which would give "True" or "False"
                // rather than JSON literals. Invariant culture keeps 1.5 from being written as
                // 1,5.
                string jsonValue = value == null ? "null" : value is bool ? ((bool)value ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
                return "{\"" + PropertyIndicator() +"\": \"" + EscapeJsonString(name) + "\", \"value\": " + jsonValue + "}";
            }
        }

        internal static string EscapeJsonString(string text)
        {
            if (text == null) return string.Empty;
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                            sb.AppendFormat("\\u{0:x4}", (int)c);
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Key written beside each name in a JSON entry; subclasses can override it to change that
        /// key.
        /// </summary>
        protected virtual string PropertyIndicator() { return "property";  }

        /// <summary>
        /// By default nothing is read-only, so every entry is written.
        /// </summary>
        protected virtual string[] GetReadOnlyProperties() { return new string[] { }; }
        /// <summary>
        /// A missing name gives a wrapper around an empty string, so HasValue is true. A name
        /// stored with null gives HasValue false.
        /// </summary>
        public HubSpotValue GetPropertyByName(string name)
        {
            if (this._data.ContainsKey(name))
                return new HubSpotValue(this._data[name]);
            else
                return new HubSpotValue(string.Empty);
        }

        /// <summary>
        /// Stores the unwrapped raw value, so the dictionary holds plain objects rather than
        /// HubSpotValue wrappers.
        /// </summary>
        public void SetProperty(string propertyName, HubSpotValue value)
        {
            this._data[propertyName] = value.RawValue;
        }
        /// <summary>
        /// A HubSpotValue argument resolves to the overload above; any other argument is stored as
        /// given.
        /// </summary>
        public virtual void SetProperty(string propertyName, object value)
        {
            this._data[propertyName] = value;
        }


        #region IObjectDumpDescribeMe Members

        /// <summary>
        /// Convert.ToString turns a null value into an empty string, so such entries read as "name:
        /// ".
        /// </summary>
        string IObjectDumpDescribeMe.DescribeObject()
        {
            List<string> allprops = new List<string>();
            foreach (string eachKey in this._data.Keys)
            {
                allprops.Add(eachKey + ": " + Convert.ToString(this._data[eachKey]));
            }
            return "HubSpotObject:" + string.Join(",\n", allprops);
        }

        #endregion

        /// <summary>
        /// Reads the row's properties cell, whose raw value is taken as a dictionary keyed by
        /// property name. A row without that cell gives no names.
        /// </summary>
        internal string[] GetPropertyNames(DynamicDataRow record)
        {
            CellValue props = record.GetByName(HUBSPOT_PROPERTIES_FIELD);
            if (props == null)
            {
                return new string[] { };
            }
            else
            {
                Dictionary<string, object> propsDict = props.RawValue as Dictionary<string, object>;
                return propsDict.Keys.ToArray();
            }
        }

        /// <summary>
        /// Each property in that dictionary is itself a dictionary, and only its "value" entry is
        /// returned, e.g. {"firstname": {"value": "Ann"}} gives "Ann" for "firstname". A missing
        /// cell, a missing name, a missing "value" key or a non-dictionary shape each give null.
        /// </summary>
        internal object GetRawProperty(DynamicDataRow record, string propertyName)
        {
            CellValue props = record.GetByName(HUBSPOT_PROPERTIES_FIELD);
            if (props == null)
            {
                return null;
            }
            else
            {
                Dictionary<string, object> propsDict = props.RawValue as Dictionary<string, object>;
                if (propsDict == null || !propsDict.ContainsKey(propertyName))
                    return null;
                Dictionary<string, object> propDict = propsDict[propertyName] as Dictionary<string, object>;
                if (propDict == null || !propDict.ContainsKey("value"))
                    return null;
                return propDict["value"];
            }
        }

        /// <summary>
        /// Null gives null; any other value is parsed from its string form by DateTime.Parse, which
        /// throws on text it cannot read.
        /// </summary>
        protected DateTime? ParseDate(object p)
        {
            if (p == null) return null;

            return DateTime.Parse(p.ToString());
        }

        /// <summary>
        /// Returns -1 rather than null when the row has no such cell; otherwise the cell's
        /// NumberValue is cast to int.
        /// </summary>
        protected int GetIntValueOrNull(DynamicDataRow eachRecord, string fieldName)
        {
            CellValue cell = eachRecord.GetByName(fieldName);
            if (cell == null)
            {
                return -1;
            }
            else
                return (int)cell.NumberValue;
        }

        /// <summary>
        /// A missing cell gives an empty string rather than null.
        /// </summary>
        protected string GetStringValueOrNull(DynamicDataRow eachRecord, string fieldName)
        {
            CellValue cell = eachRecord.GetByName(fieldName);
            if (cell == null)
            {
                return string.Empty;
            }
            else
                return cell.TextValue;
        }

        /// <summary>
        /// This member and the other non-property descriptor members call TypeDescriptor with
        /// noCustomTypeDesc set to true. That makes it read the class's own metadata instead of
        /// calling back into this descriptor.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// The object reports no default property.
        /// </summary>
        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        /// <summary>
        /// Creates one descriptor per key, typed from the current value's runtime type or as object
        /// when the value is null; e.g. 42 gives an int property. The set is rebuilt on every call,
        /// so it reflects later SetProperty calls.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            List<PropertyDescriptor> descriptors = new List<PropertyDescriptor>();
            foreach (string eachKey in this._data.Keys)
                descriptors.Add(new DecisionsPropertyDescriptor(eachKey, (_data[eachKey] == null) ? typeof(object) : _data[eachKey].GetType()));
            return new PropertyDescriptorCollection(descriptors.ToArray());
        }


        /// <summary>
        /// The attribute filter is ignored and the full set is returned.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>
        /// Descriptors read and write this object's own dictionary.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
    }
}
