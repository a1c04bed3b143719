/*
 * Holds a constant value for a flow input and hands out independent copies of it. Setting Value
 * also stores a serialized copy, except on temporary mappings. GetInputValue uses that copy to
 * restore the value if only the bytes exist and to deep-copy types that are neither simple nor
 * cloneable. ORM entity values are re-fetched through the ORM when their type has changed since
 * the last check. Read accepts either the serialized "ValueAsArray" form or an older
 * "ValueType"/"Value" pair, while Save always writes the serialized form. The constant never reads
 * flow data, so renames and data-usage queries do nothing.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
    [Writable]
    public sealed class ConstantInputMapping : InputMappingBase, IWritable, IFlowAwareMapping, IContextValueChangedAware
    {
        /// <summary>
        /// Shared by all instances for the re-fetches done in VerifyValueFresh.
        /// </summary>
        private static DynamicORM orm = new DynamicORM();
        /// <summary>
        /// Arrays longer than this many items are summarized by ToString unless VerboseOutput is
        /// set.
        /// </summary>
        internal static int listOutLength = 10;
        /// <summary>
        /// A per-thread flag. When true, ToString lists arrays in full on that thread only.
        /// </summary>
        [ThreadStatic]
        internal static bool VerboseOutput = false;

        /// <summary>
        /// Refreshes ORM entities and passes every other value through unchanged. While DynamicORM
        /// reports no change to the entity's type since the last refresh, the cached copy is
        /// returned. Otherwise the entity is re-fetched by primary key and the time is stamped. A
        /// null key keeps any earlier refreshed value, and a failed fetch falls back to the value
        /// passed in.
        /// </summary>
        public Object VerifyValueFresh(Object value)
        {
            if (value == null)
            {
                return null;
            }
            else if (value is BaseORMEntity)
            {
                // A cache hit: nothing of this type has changed since freshedDateTime, so no fetch
                // is needed.
                if(freshedDateTime.HasValue && ! DynamicORM.HasValueChangedSince(value.GetType(), freshedDateTime.Value))
                {
                    return freshedValue ?? value;
                }
                string key = (value as BaseORMEntity).GetPrimaryKeyValue(false);
                if (key != null)
                {
                    freshedValue = orm.Fetch(value.GetType(), key, false, false);
                }
                // The time is stamped even when no fetch happened, so an entity with a null key is
                // not retried until its type changes again.
                freshedDateTime = DateUtilities.FastNow();
                return freshedValue ?? value;
            }
            else
                return value;
        }

        public ConstantInputMapping()
        {

        }
        /// <summary>
        /// A temporary mapping keeps no serialized copy when Value is set.
        /// </summary>
        public ConstantInputMapping(bool temp)
        {
            this.isTemporary = temp;

        }
        /// <summary>
        /// Takes the name, type and list flag from the description and fills in a default value for
        /// that type.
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

        /// <summary>
        /// A non-null value wins. Otherwise a default is created only when requested and when the
        /// type name is known. isTemporary is set first so that the Value setter sees it and
        /// decides whether to serialize.
        /// </summary>
        public ConstantInputMapping(string name, string typeName, bool isList, object value, bool createDefaultIfNull = true, bool temp = false)
        {
            this.isTemporary = temp;
            this.InputDataName = name;
            this.InputDataTypeName = typeName;
            this.InputDataIsList = isList;

            if (value != null)
            {
                this.Value = value;

            }
            else if (createDefaultIfNull && typeName != null)
            {
                this.Value = GetDefaultConstantValue(isList, typeName);
            }
        }



        /// <summary>
        /// The last refreshed entity and when it was refreshed. Both are used only by
        /// VerifyValueFresh and cleared whenever Value is set.
        /// </summary>
        object freshedValue;
        DateTime? freshedDateTime;
        /// <summary>
        /// The live value. It can be null while data still holds a serialized copy, which
        /// GetInputValue then restores from.
        /// </summary>
        object _value;
        /// <summary>
        /// The serialized holder of the value. It is the source for restoring and deep-copying the
        /// value, and it is rebuilt on demand when null.
        /// </summary>
        byte[] data;
        bool isTemporary = false;
        /// <summary>
        /// A JSON wrapper around data, created once for deep copies and dropped whenever data may
        /// change.
        /// </summary>
        JsonStorage cloneData;

        public Object Value
        {
            get { return _value; } 
            // Keeps _value and data in step. A non-temporary mapping serializes the value at once,
            // so serialization errors surface on assignment, while a temporary one keeps no bytes.
            // Every assignment drops the clone storage and the refresh cache.
            set
            {
                _value = value;
                if (!isTemporary)
                {
                    if(value == null)
                    {
                        data = null;
                    }
                    else
                    {
                        data = WritableHelper.Write(new ConstantWritableHolder() { Value = Value });
                    }
                }
                else
                {
                    data = null;
                }
                cloneData = null;
                freshedValue = null;
                freshedDateTime = null;
            }
        }

        /// <summary>
        /// True only when neither a live value nor a serialized copy exists. If only bytes remain,
        /// the value can still be restored.
        /// </summary>
        public bool TreatAsNull { get => _value == null && data == null; }

        public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, String valueName, Object parentObject)
        {
            // When only the serialized copy exists, the value is restored from it and refreshed.
            // If that still yields null, the bytes are dropped so that later calls skip this step
            // and TreatAsNull becomes true.
            if(data != null && _value == null)
            {
                _value = VerifyValueFresh(WritableHelper.Read<ConstantWritableHolder>(data, ReferenceUpdatePolicy.ForceUpdate).Value);
                if(_value == null)
                {
                    data = null;
                }
            }
            // The bytes are rebuilt after OnContextValueChanged or on a temporary mapping, because
            // the deep-copy branch below reads them.
            if(_value != null && data == null)
            {
                data = WritableHelper.Write(new ConstantWritableHolder() { Value = Value });
            }
            if(_value != null)
            {
                // Values of simple type are returned directly. Arrays instead get a fresh array
                // whose element type is the inner type, so callers cannot alter the stored
                // elements. For example, a stored int[] {1, 2} yields a new int[] {1, 2} on each
                // call.
                if(_value.GetType().GetInnerType().IsSimpleType())
                {
                    if(_value.GetType().IsArray)
                    {
                        Array cloneSource = _value as Array;
                        if(cloneSource != null)
                        {
                            Array clone = Array.CreateInstance(_value.GetType().GetInnerType(), cloneSource.Length);
                            Array.Copy(cloneSource, clone, clone.Length);
                            return clone;
                        }
                    }
                    return _value;
                }
                else if(_value is ICloneable)
                {
                    // Each caller gets its own clone, refreshed if it is an ORM entity.
                    return VerifyValueFresh((_value as ICloneable).Clone());
                }
                else
                {
                    // Other values are deep-copied by rebuilding a data graph from the bytes on
                    // every call. Only the JSON wrapper is cached.
                    if(cloneData == null)
                    {
                        cloneData = new JsonStorage(data);
                    }
                    DataGraph graph = new DataGraph(cloneData, ReferenceUpdatePolicy.ForceUpdate);
                    ConstantWritableHolder holder = graph.TopObject as ConstantWritableHolder;
                    // A graph whose top object is not a ConstantWritableHolder cannot supply the
                    // value, and the call fails.
                    if(holder == null)
                    {
                        throw new LoggedException("Exception unpacking seralization.");
                    }
                    return VerifyValueFresh(holder.Value);
                }
            }
            return _value;
        }

        public override bool UsesData(string name)
        {
            return false;
        }

        public override void ChangeDataName(string fromName, string toName)
        {

        }

        #region IWritable Members

        public void Read(ReadStream stream)
        {
            // The serialized form is assigned to the fields directly, bypassing the Value setter,
            // so the refresh cache and isTemporary are not involved.
            if (stream.ContainsValue("ValueAsArray"))
            {
                data = (Byte[])stream.GetValue("ValueAsArray", typeof(Byte[]));
                _value = WritableHelper.Read<ConstantWritableHolder>(data, ReferenceUpdatePolicy.ForceUpdate).Value;
            }
            else
            {
                // Older format: an empty or missing type name means a null constant.
                string valueTypeName = stream.GetValue<string>("ValueType");
                if (string.IsNullOrEmpty(valueTypeName))
                {
                    _value = null;

                }
                else
                {
                    if (string.IsNullOrEmpty(valueTypeName))
                    {
                        throw new ArgumentException("no type specified");
                    }
                    else
                    {
                        // The type named in the stream must resolve, or reading fails with a
                        // LoggedException.
                        Type valueType = TypeUtilities.FindTypeByFullName(valueTypeName);
                        if (valueType == null)
                        {
                            throw new LoggedException(string.Format("type '{0}' was not found", valueTypeName));
                        }
                        else
                        {
                            _value = stream.GetValue("Value", valueType);
                        }
                    }
                }
            }
            // Cleared because data may have been replaced and the wrapper would otherwise copy
            // stale bytes.
            cloneData = null;
        }

        public void Save(WriteStream stream)
        {
            // Serializes the current value afresh, even on a temporary mapping, and leaves the
            // data field as it is.
            Byte[] valueBuffer = WritableHelper.Write(new ConstantWritableHolder() { Value = Value });
            stream.Add("ValueAsArray", valueBuffer);
            cloneData = null;
        }
        #endregion

        public override string ToString()
        {
            if (Value == null)
            {
                return "[null]";
            }
            if (Value.GetType().IsArray)
            {
                Array arr = (Array)Value;
                // For example, with the default limit of 10, a 12-item array shows "[12 items.
                // View mapping for values]" unless VerboseOutput is set.
                if (VerboseOutput || arr.Length <= listOutLength)
                {
                    List<String> stringValues = new List<String>();
                    foreach (var item in arr)
                    {
                        stringValues.Add(item.ToString());
                    }
                    return String.Join(", ", stringValues);
                }
                else
                    return "[" + arr.Length + " items.  View mapping for values]";

            }
            // Enums are shown by their display text rather than their member name.
            if(Value.GetType().IsEnum)
            {
                return ((Enum)Value).GetTextForEnum();
            }
            return Value.ToString();
        }


        /// <summary>
        /// Lists always default to null. A string defaults to "", a DateTime to the current local
        /// time, any other resolved type to its default value, and an unknown type name to null.
        /// </summary>
        internal static object GetDefaultConstantValue(bool isList, string inputTypeName)
        {
            Type retType = null;
            object val = null;
            if (!isList)
            {
                retType = TypeUtilities.FindTypeByFullName(inputTypeName);
                if (retType == typeof(string))
                {
                    val = "";
                }
                else if (retType == typeof(DateTime))
                {
                    val = DateTime.Now;
                }
                else if (retType != null)
                {
                    val = retType.GetDefaultValue();
                }
            }
            return val;
        }

        #region IFlowAwareMapping Members

        /// <summary>
        /// Delegates to a property editor: the description's own editor attribute, or else the
        /// registered default editor for its native type. With no description or no editor, or when
        /// the editor returns null, the result is an empty array.
        /// </summary>
        public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
        {
            List<ValidationIssue> retVal = new List<ValidationIssue>();
            PropertyEditorAttribute editor = null;
            if (mappedData != null)
            {
                if (mappedData.EditorAttribute != null)
                {
                    editor = mappedData.EditorAttribute;
                }
                else
                {
                    editor = DefaultEditorRegistry.GetEditorForType(mappedData.GetNativeType());
                }
            }
            if (editor != null)
            {
                retVal.AddRange(editor.GetValidationIssues(this.Value, mappedData) ?? new ValidationIssue[0]);
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// Dropping the bytes makes GetInputValue reserialize the live value on its next call. If
        /// the live value is null, TreatAsNull becomes true and the constant yields null.
        /// </summary>
        public void OnContextValueChanged()
        {
            data = null;
            cloneData = null;
        }
        #endregion

    }
}
