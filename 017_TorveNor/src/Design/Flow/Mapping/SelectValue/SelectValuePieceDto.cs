using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping.SelectValue
{
    /// <summary>
    /// What the sequence editor shows of one piece: its name and type, the list selection and
    /// converter chosen, the converters it could use, the value it resolves to in the current
    /// data, and its validation issues. Update sends back Id, ListSelectionType, AsType and
    /// ConverterName.
    /// </summary>
    [DataContract]
    public class SelectValuePieceDto
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string PropertyName { get; set; }

        [DataMember]
        public string FormattedTypeName { get; set; }

        [DataMember]
        public bool IsList { get; set; }

        [DataMember]
        public SelectionType ListSelectionType { get; set; }

        [DataMember]
        public bool ChangeType { get; set; }

        [DataMember]
        public string AsType { get; set; }

        [DataMember]
        public string ConverterName { get; set; }

        [DataMember]
        public ConverterDto[] Converters { get; set; }

        [DataMember]
        public bool IsEditableAsString { get; set; }

        /// <summary>Null when no expected type is known.</summary>
        [DataMember]
        public bool? IsSuitableType { get; set; }

        [DataMember]
        public string ResolvedValue { get; set; }

        [DataMember]
        public ValidationIssue[] ValidationIssues { get; set; }

        public SelectValuePieceDto()
        {
        }

        protected SelectValuePieceDto(SelectValuePiece piece, DataDescription expectedType)
        {
            Id = piece.Id;
            PropertyName = piece.PropertyName;
            DataDescription original = piece.OriginalDataDescription;
            FormattedTypeName = original?.FormattedTypeName;
            IsList = original?.IsList ?? false;
            ListSelectionType = piece.ListSelectionType;
            ChangeType = piece.ChangeType;
            AsType = piece.AsType;
            ConverterName = piece.ConverterName;
            Converters = piece.ChangeType
                ? piece.GetAvailableConverters().Where(c => c.FromType != null && c.ToType != null).Select(c => new ConverterDto(c)).ToArray()
                : new ConverterDto[0];
            IsEditableAsString = piece.IsEditableAsString;
            DataDescription result = piece.ResultDataDescription;
            IsSuitableType = expectedType == null || result == null ? (bool?)null : SelectValueHelper.IsSuitableType(expectedType, result);
            ValidationIssues = new ValidationIssue[0];
        }

        /// <summary>The first piece, whose value is read from the flow data.</summary>
        public static SelectValuePieceDto CreateForRootPiece(SelectValuePiece piece, DataPair[] data, DataDescription expectedType)
        {
            return new SelectValuePieceDto(piece, expectedType)
            {
                ResolvedValue = ResolveDataUtility.GetValueTextPresentation(data, piece)
            };
        }

        /// <summary>A later piece, whose value is read from the value of the piece before it.</summary>
        public static SelectValuePieceDto CreateForSubPiece(SelectValuePiece piece, object parentValue, DataDescription expectedType)
        {
            return new SelectValuePieceDto(piece, expectedType)
            {
                ResolvedValue = ResolveDataUtility.GetValueTextPresentation(parentValue, piece)
            };
        }

        /// <summary>Masks the value when the path up to this piece names a password constant.</summary>
        public void EnsureValueIsHidden(SequenceBuilder builder)
        {
            if (ResolvedValue == null || builder == null)
                return;
            if (FlowConstant.HasPasswordConstant(builder.GetPathForPiece(Id)))
                ResolvedValue = SelectValueHelper.MASKED_VALUE;
        }
    }
}
