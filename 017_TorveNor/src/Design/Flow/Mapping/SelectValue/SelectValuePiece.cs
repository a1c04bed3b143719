using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping.SelectValue
{
    /// <summary>
    /// One step of a select-value path: a property picked from the flow data (the root piece) or
    /// from the result of the previous piece. For list data the piece keeps all items or picks the
    /// first or last one, and the picked value may be converted to another type by a named
    /// IDataConverter. The pieces form a chain through NextPiece; the path of the chain is the
    /// property names joined by ".", with "First" or "Last" after a list piece that picks one item
    /// (the form SelectValueHelper.ConvertPathToPiece reads back).
    /// </summary>
    [Writable]
    [DataContract]
    public class SelectValuePiece
    {
        [WritableValue]
        private string id = Guid.NewGuid().ToString();

        [WritableValue]
        private string propertyName;

        [WritableValue]
        private DataDescription originalDataDescription;

        [WritableValue]
        private SelectionType listSelectionType = SelectionType.All;

        [WritableValue]
        private bool changeType = true;

        [WritableValue]
        private string asType;

        [WritableValue]
        private string converterName;

        [WritableValue]
        private SelectValuePiece nextPiece;

        /// <summary>State saved by BeginEdit, restored by CancelEdit.</summary>
        private (SelectionType selection, string asType, string converterName, SelectValuePiece next)? editSnapshot;

        public SelectValuePiece()
        {
        }

        public SelectValuePiece(DataDescription dataDescription) : this(dataDescription, dataDescription?.Name)
        {
        }

        public SelectValuePiece(DataDescription dataDescription, string propertyName)
        {
            originalDataDescription = dataDescription;
            this.propertyName = propertyName;
        }

        [DataMember]
        public string Id { get => id; set => id = value; }

        /// <summary>Name of the property this piece reads, within the root data or the previous piece's result.</summary>
        [DataMember]
        public string PropertyName { get => propertyName; set => propertyName = value; }

        /// <summary>The property as it was picked, before list selection and conversion.</summary>
        [DataMember]
        public DataDescription OriginalDataDescription { get => originalDataDescription; set => originalDataDescription = value; }

        [DataMember]
        public SelectionType ListSelectionType { get => listSelectionType; set => listSelectionType = value; }

        /// <summary>Whether a converter may change the type of this piece's value.</summary>
        [DataMember]
        public bool ChangeType { get => changeType; set => changeType = value; }

        /// <summary>Full name of the type the converter produces; null when nothing is converted.</summary>
        [DataMember]
        public string AsType { get => asType; set => asType = value; }

        [DataMember]
        public string ConverterName { get => converterName; set => converterName = value; }

        [DataMember]
        public SelectValuePiece NextPiece { get => nextPiece; set => nextPiece = value; }

        public bool HasConverter => !string.IsNullOrEmpty(converterName) && !string.IsNullOrEmpty(asType);

        /// <summary>Whether the list selection keeps one item of list data.</summary>
        public bool PicksSingleItem => originalDataDescription != null && originalDataDescription.IsList
            && (listSelectionType == SelectionType.First || listSelectionType == SelectionType.Last);

        /// <summary>
        /// A piece is editable as plain text when it holds the value as picked: no converter and no
        /// single item taken from a list.
        /// </summary>
        public bool IsEditableAsString => !HasConverter && !PicksSingleItem;

        /// <summary>
        /// What this piece yields: the picked property, a single item when First or Last is taken
        /// from a list, and the converter's type when one is set.
        /// </summary>
        public DataDescription ResultDataDescription
        {
            get
            {
                if (originalDataDescription == null)
                    return null;
                bool isList = originalDataDescription.IsList && !PicksSingleItem;
                Type converted = HasConverter ? TypeUtilities.FindTypeByFullName(asType, true) : null;
                if (converted != null)
                    return new DataDescription(converted, originalDataDescription.Name, isList);
                if (isList == originalDataDescription.IsList)
                    return originalDataDescription;
                DataDescription single = originalDataDescription.CloneData();
                single.IsList = isList;
                return single;
            }
        }

        public IEnumerable<SelectValuePiece> AsEnumerable()
        {
            for (SelectValuePiece piece = this; piece != null; piece = piece.NextPiece)
                yield return piece;
        }

        /// <summary>The properties a next piece can pick from this piece's result.</summary>
        public DataDescription[] GetChildDataDescriptions()
        {
            DataDescription result = ResultDataDescription;
            if (result == null)
                return new DataDescription[0];
            return DataUtilities.GetDataDescriptions(result, DataDescriptionType.Read) ?? new DataDescription[0];
        }

        /// <summary>Appends a piece for the named child property of this piece's result, replacing what followed.</summary>
        public SelectValuePiece SetNextPiece(string childPropertyName)
        {
            DataDescription child = GetChildDataDescriptions().FirstOrDefault(dd => dd.Name == childPropertyName);
            if (child == null)
                throw new InvalidOperationException($"[{childPropertyName}] is not a property of [{ToPath()}]");
            NextPiece = new SelectValuePiece(child, childPropertyName);
            return NextPiece;
        }

        public void SetConverter(Type type, string name)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            asType = type.FullName;
            converterName = name;
            // The properties below a converted value change, so the rest of the path no longer fits.
            nextPiece = null;
        }

        public void ClearConverter()
        {
            if (HasConverter)
                nextPiece = null;
            asType = null;
            converterName = null;
        }

        public void BeginEdit()
        {
            editSnapshot = (listSelectionType, asType, converterName, nextPiece);
        }

        public void CancelEdit()
        {
            if (editSnapshot is var (selection, type, converter, next))
            {
                listSelectionType = selection;
                asType = type;
                converterName = converter;
                nextPiece = next;
            }
            editSnapshot = null;
        }

        public void EndEdit()
        {
            editSnapshot = null;
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (originalDataDescription == null)
            {
                issues.Add(new ValidationIssue(this, $"[{propertyName}] has no data information", string.Empty, BreakLevel.Fatal));
                return issues.ToArray();
            }
            if ((listSelectionType == SelectionType.First || listSelectionType == SelectionType.Last) && !originalDataDescription.IsList)
            {
                issues.Add(new ValidationIssue(this, $"[{propertyName}] is not a list, so {listSelectionType} cannot be taken from it", string.Empty, BreakLevel.Warning));
            }
            if (HasConverter)
            {
                if (TypeUtilities.FindTypeByFullName(asType, true) == null)
                    issues.Add(new ValidationIssue(this, $"Type [{asType}] of the conversion of [{propertyName}] was not found", string.Empty, BreakLevel.Fatal));
                else if (FindConverter() == null)
                    issues.Add(new ValidationIssue(this, $"Converter [{converterName}] for [{propertyName}] was not found", string.Empty, BreakLevel.Fatal));
            }
            return issues.ToArray();
        }

        #region Values

        /// <summary>This piece's value read from the root data by its property name.</summary>
        public object GetOwnValueFromDictionary(IDictionary<string, object> data, bool throwError, bool returnReferences)
        {
            if (data == null || data.Count == 0 || string.IsNullOrEmpty(propertyName))
                return null;
            object value = DataUtilities.GetValueByName(data, propertyName, throwError, returnReferences).Item1;
            return ApplySelectionAndConversion(value);
        }

        /// <summary>
        /// This piece's value read from the previous piece's result. When that result is a list of
        /// all items, the property is read from each item and the values are gathered in a list.
        /// </summary>
        public object GetOwnValueFromObject(object parentValue, bool throwError)
        {
            if (parentValue == null || string.IsNullOrEmpty(propertyName))
                return null;
            object value;
            if (parentValue is IEnumerable items && !(parentValue is string) && !(parentValue is IDictionary))
            {
                List<object> values = new List<object>();
                foreach (object item in items)
                {
                    object itemValue = item == null ? null : DataUtilities.GetValue(item, propertyName, false, throwError);
                    if (itemValue is IEnumerable nested && !(itemValue is string) && !(itemValue is IDictionary))
                        values.AddRange(nested.Cast<object>());
                    else
                        values.Add(itemValue);
                }
                value = values.ToArray();
            }
            else
            {
                value = DataUtilities.GetValue(parentValue, propertyName, false, throwError);
            }
            return ApplySelectionAndConversion(value);
        }

        /// <summary>The value of the whole chain starting at this (root) piece.</summary>
        public object GetValueFromDictionary(IDictionary<string, object> data, bool throwError, bool returnReferences)
        {
            object value = GetOwnValueFromDictionary(data, throwError, returnReferences);
            for (SelectValuePiece piece = NextPiece; piece != null; piece = piece.NextPiece)
            {
                if (value == null)
                    return null;
                value = piece.GetOwnValueFromObject(value, throwError);
            }
            return value;
        }

        /// <summary>The value reached at the piece with the given id, following the chain from this root piece.</summary>
        public object GetValueForPiece(string pieceId, FlowStateData inputData, bool throwError)
        {
            if (inputData == null)
                return null;
            object value = GetOwnValueFromDictionary(inputData.ToDataPairs().ToDictionary(), throwError, true);
            if (Id == pieceId)
                return value;
            for (SelectValuePiece piece = NextPiece; piece != null; piece = piece.NextPiece)
            {
                value = value == null ? null : piece.GetOwnValueFromObject(value, throwError);
                if (piece.Id == pieceId)
                    return value;
            }
            throw new ArgumentException($"Piece with id = \"{pieceId}\" not found", nameof(pieceId));
        }

        object ApplySelectionAndConversion(object value)
        {
            if (value != null && PicksSingleItem && value is IEnumerable items && !(value is string))
            {
                object[] all = items.Cast<object>().ToArray();
                value = all.Length == 0 ? null
                    : listSelectionType == SelectionType.First ? all[0] : all[all.Length - 1];
            }
            if (value != null && HasConverter)
            {
                IDataConverter converter = FindConverter();
                if (converter == null)
                    throw new InvalidOperationException($"Converter [{converterName}] for [{propertyName}] was not found");
                if (value is IEnumerable list && !(value is string) && !converter.FromType.IsInstanceOfType(value))
                    value = list.Cast<object>().Select(item => item == null ? null : converter.Convert(item)).ToArray();
                else
                    value = converter.Convert(value);
            }
            return value;
        }

        #endregion

        #region Converters

        static readonly Lazy<IDataConverter[]> allConverters = new Lazy<IDataConverter[]>(LoadConverters);

        /// <summary>The converter named ConverterName producing AsType, or null.</summary>
        public IDataConverter FindConverter()
        {
            if (!HasConverter)
                return null;
            return allConverters.Value.FirstOrDefault(c => c.Name == converterName && c.ToType?.FullName == asType)
                ?? allConverters.Value.FirstOrDefault(c => c.Name == converterName);
        }

        /// <summary>The converters that accept this piece's picked value, for the designer to offer.</summary>
        public IDataConverter[] GetAvailableConverters()
        {
            Type from = originalDataDescription?.Type?.GetNativeType();
            if (from == null)
                return new IDataConverter[0];
            return allConverters.Value.Where(c => c.FromType != null && c.FromType.IsAssignableFrom(from)).ToArray();
        }

        static IDataConverter[] LoadConverters()
        {
            List<IDataConverter> converters = new List<IDataConverter>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (Type type in types)
                {
                    if (!typeof(IDataConverter).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface
                        || type.ContainsGenericParameters || type.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    try
                    {
                        converters.Add((IDataConverter)Activator.CreateInstance(type));
                    }
                    catch (Exception)
                    {
                        // A converter that cannot be created is simply not offered.
                    }
                }
            }
            return converters.ToArray();
        }

        #endregion

        /// <summary>Path of the chain from this piece, e.g. "Orders.First.Total".</summary>
        public string ToPath()
        {
            return string.Join(".", AsEnumerable().Select(piece => piece.PicksSingleItem
                ? piece.PropertyName + "." + piece.ListSelectionType
                : piece.PropertyName));
        }

        public override string ToString()
        {
            return ToPath();
        }
    }
}
