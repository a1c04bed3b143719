/*
 * Carries one selectable property to the editor as a data contract: its name, title, type text,
 * list and enum flags, whether it suits an expected type, and a text form of its current value.
 * The constructors copy from a DataDescription, then resolve the value either from a parent object
 * or from input data pairs; GetPath joins the name onto a root piece's path.
 */
using TorveNor.Utilities.Data;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Mapping.SelectValue
{
    [DataContract]
    public class SubProperty
    {
        public SubProperty() { }
        public SubProperty(DataDescription dd, DataDescription expected = null)
        {
            Name = dd.Name;
            Title = dd.Title;
            FormattedTypeName = dd.FormattedTypeName;
            IsDynamic = false;
            IsArray = dd.IsList;
            IsEnum = dd.Type.GetNativeType().IsEnum;
            // Null means no expected type was given, so suitability is unknown rather than false.
            IsSuitableType = expected == null ? (bool?)null : SelectValueHelper.IsSuitableType(expected, dd);
        }

        public SubProperty(DataDescription dd, DataDescription expected = null, object value = null): this(dd, expected)
        {
            // The property is read by name off the parent object; with no parent the value is
            // null.
            var valueForCurrentProperty = value != null ? DataUtilities.GetValue(value, dd.Name, false, false) : null;
            ResolvedValue = ResolveDataUtility.GetValueTextPresentation(valueForCurrentProperty);
        }
        public SubProperty(DataDescription dd, DataDescription expected = null, ServiceLayer.Services.ContextData.DataPair[] inputData = null): this(dd, expected)
        {
            // Here the name is looked up among the input pairs instead of a parent object.
            var valueForCurrentProperty = inputData != null ? DataUtilities.GetValueByName(inputData.ToDictionary(), dd.Name, true, true).Item1 : null;
            ResolvedValue = ResolveDataUtility.GetValueTextPresentation(valueForCurrentProperty);
        }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public bool IsDynamic { get; set; }
        [DataMember]
        public string FormattedTypeName { get; set; }
        [DataMember]
        public bool IsEnum { get; set; }
        [DataMember]
        public bool IsArray { get; set; }
        [DataMember]
        public bool? IsSuitableType { get; set; }
        [DataMember]
        public string ResolvedValue { get; set; }

        public string GetPath(SelectValuePiece rootPiece)
        {
            // Example: a root path Customer.Address and Name City give Customer.Address.City.
            return rootPiece == null ? Name : rootPiece.ToPath() + "." + Name;
        }
    }

}
