/*
 * Builds and edits a select-value path: a chain of SelectValuePiece objects starting at Root,
 * where each piece names a property of the data reached by the piece before it. The top-level data
 * descriptions come from a delegate set by the constructors, so they are read again from the
 * mapping context, step or function each time they are needed. AddPiece and RemovePiece grow or
 * cut the chain. GetSubItems and GetLastSubItems list the properties a next piece could pick, with
 * secret values hidden. ToDtos and GetValidationsForEditor walk the chain level by level, checking
 * each piece against the descriptions of the level above it.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;
namespace TorveNor.Design.Flow.Mapping.SelectValue
{
    public class SequenceBuilder
    {
        /// <summary>
        /// Held as a delegate rather than an array so every lookup sees the data available at that
        /// moment, not the data present at construction.
        /// </summary>
        private readonly Func<DataDescription[]> getRootData;

        /// <summary>
        /// GetDataDescriptions(false) runs each time the delegate is called, not once here.
        /// </summary>
        public SequenceBuilder(SelectValuePiece root, MappingContext mappingContext) : this(root, () => mappingContext.GetDataDescriptions(false))
        {
        }

        public SequenceBuilder BeforeEdit()
        {
            // ToList takes a snapshot of the chain before BeginEdit runs on each piece; with no
            // Root nothing happens, and returning this lets the call be chained.
            Root?.AsEnumerable().ToList().ForEach(p => p.BeginEdit());
            return this;
        }

        public SelectValuePiece Root { get; private set; }

        public SequenceBuilder(SelectValuePiece root, Func<DataDescription[]> getRootDataFunc)
        {
            Root = root;
            this.getRootData = getRootDataFunc;
        }

        /// <summary>
        /// The root data here is what the step can read (DataDescriptionType.Read), fetched anew on
        /// each call of the delegate.
        /// </summary>
        public SequenceBuilder(SelectValuePiece root, IFlowStepWrapper rootDataProvider) : this(root, () => rootDataProvider.GetDataDescriptionsForStep(DataDescriptionType.Read))
        {
        }

        public DataDescription[] GetRootData()
        {
            var rootData = getRootData();
            // A null from the provider is logged and replaced by an empty array, so callers of
            // this method can always enumerate the result.
            if (rootData == null)
            {
                Log.Error("Root data is null. It should provide some data.");
                rootData = new DataDescription[0];
            }
            return rootData;
        }

        public SelectValuePiece Last()
        {
            // Null when there is no Root.
            return Root?.AsEnumerable().LastOrDefault();
        }

        /// <summary>
        /// Determines if last piece is editable as string or not (all root pieces are editable as string)
        /// </summary>
        /// <param name="piece">Sequence last item to check</param>
        /// <returns>true: if there is no items in sequence or the item is editable as string; false: in all other cases</returns>
        public static bool IsEditableAsString(SelectValuePiece piece)
        {
            return piece == null || piece.IsEditableAsString;
        }

        /// <returns>Subproperties for root object or given piece</returns>
        public SubProperty[] GetSubItems(string pieceId, DataDescription expectedDataDescription = null, FlowStateData inputData = null)
        {
            // A null or empty id asks for the top-level choices, the same list an empty chain
            // offers.
            if (string.IsNullOrEmpty(pieceId))
            {
                return GetRootItems(expectedDataDescription, inputData);
            }
            // First throws InvalidOperationException when no piece has this id; the value resolved
            // for the piece from the input data is passed on so each child property can show its
            // own value.
            var selectValuePiece = Root.AsEnumerable().First(p=>p.Id == pieceId);
            var valueForSelectedPiece = Root.GetValueForPiece(pieceId, inputData, false);
            var subProperties = SelectValueHelper.GetChildProperties(selectValuePiece, expectedDataDescription, valueForSelectedPiece);
            SelectValueHelper.HideSecretValuesForSubProperties(Root, subProperties);
            return subProperties;
        }

        public SubProperty[] GetLastSubItems(DataDescription expectedDataDescription = null, FlowStateData inputData = null)
        {
            // With no chain yet, the choices are the root data items.
            if (Root == null)
            {
                return GetRootItems(expectedDataDescription, inputData);
            }

            // The value is resolved from Root against the input data as a dictionary; with null
            // input the null-conditional chain passes a null dictionary.
            var value = Root.GetValueFromDictionary(inputData?.ToDataPairs().ToDictionary(), false, true);
            var subProperties = SelectValueHelper.GetChildProperties(Last(), expectedDataDescription, value);
            SelectValueHelper.HideSecretValuesForSubProperties(Root, subProperties);
            return subProperties;
        }

        /// <summary>
        /// Adds new property to the end of sequence.
        /// For root piece (path is null): new piece is added from available data 'dataDescriptions' by property name 'nextPieceName'.
        /// For subpiece: next piece is formed from property name 'nextPieceName'
        /// </summary>
        public void AddPiece(string nextPieceName)
        {
            // The first piece is built from the root data item named nextPieceName; every later
            // piece is attached after the current last piece.
            if (Root == null)
            {
                Root = SelectValueHelper.GetPiece(getRootData(), nextPieceName, null);
            }
            else
            {
                Root.AsEnumerable().Last().SetNextPiece(nextPieceName);
            }
        }

        /// <summary>
        /// Removes the piece with the given id and all pieces after it
        /// </summary>
        public void RemovePiece(string pieceId)
        {
            // Throws when the id is not on the chain, which includes the case of no Root at all.
            var foundByItemId = Root?.AsEnumerable().FirstOrDefault(item => item.Id == pieceId);
            if (foundByItemId == null) {
                throw new InvalidOperationException($"Piece with id = \"{pieceId}\" not found");
            }
            // Removing the root empties the whole sequence.
            if (Root?.Id == pieceId)
            {
                Root = null;
                return;
            }

            // Otherwise the link from the piece before it is cut. Example: for
            // Customer.Address.City, removing Address clears Customer's NextPiece, so only
            // Customer is left.
            var foundByNextId = Root.AsEnumerable().FirstOrDefault(item => item.NextPiece?.Id == pieceId);
            if (foundByNextId != null) {
                foundByNextId.NextPiece = null;
            }
        }

        public void Update(SelectValuePieceDto dto)
        {
            SelectValueHelper.Update(GetById(dto.Id), dto);
        }

        public SelectValuePiece GetById(string pieceId)
        {
            return Root.AsEnumerable().FirstOrDefault(item => item.Id == pieceId);
        }

        public SelectValuePiece GetByIndex(int index)
        {
            // An index past the end gives null instead of throwing.
            return Root.AsEnumerable().ElementAtOrDefault(index);
        }

        public int Count()
        {
            // Zero when there is no Root.
            return Root?.AsEnumerable().Count() ?? 0;
        }

        public IEnumerable<SelectValuePieceDto> ToDtos(DataDescription expectedType, FlowStateData inputData)
        {
            // The Select below is lazy and carries parentValue from one item to the next, so the
            // result must be enumerated once and in order. Example: the root piece Customer
            // resolves its value from the input data, then Address reads its value out of that
            // Customer object.
            var list = Root?.AsEnumerable().ToList() ?? new List<SelectValuePiece>();
            object parentValue = null;
            return GetValidationIssuesForAll(list, expectedType)
                .Select(item => {
                    var (piece, index, validationIssues) = item;
                    var dto = index == 0
                        ? SelectValuePieceDto.CreateForRootPiece(piece, inputData.ToDataPairs(), expectedType)
                        : SelectValuePieceDto.CreateForSubPiece(piece, parentValue, expectedType);
                    // The root piece reads its own value from the input data dictionary; each
                    // later piece reads from the value of the piece before it.
                    parentValue = index == 0 ? piece.GetOwnValueFromDictionary(inputData.ToDataPairs().ToDictionary(), false, true) : piece.GetOwnValueFromObject(parentValue, false);
                    dto.EnsureValueIsHidden(this);
                    dto.ValidationIssues = validationIssues.ToArray();
                    return dto;
                });
        }

        private ValidationIssue[] GetValidationsForRootPiece()
        {
            // A root name absent from the root data gives no issue here; GetValidationIssuesForAll
            // reports it as missing instead.
            var firstPieceData = getRootData().FirstOrDefault(item=>item.Name == Root.PropertyName);
            if (firstPieceData == null)
            {
                return new ValidationIssue[0];
            }
            // The root piece is flagged when SelveNo.IsAssignableFrom rejects the pair of types,
            // or when one side is a list and the other is not.
            if (!SelveNo.IsAssignableFrom(firstPieceData.Type, Root.OriginalDataDescription.Type) ||
                !Equals(firstPieceData.IsList, Root.OriginalDataDescription.IsList))
            {
                return new[] { new ValidationIssue(this, SelectValueHelper.GetIncorrectTypeMessage(Root.PropertyName, firstPieceData.FormattedTypeName)) };
            }
            return Array.Empty<ValidationIssue>();
        }

        private ValidationIssue[] GetValidationsForLastPiece(DataDescription expectedDataDescription)
        {
            var issues = new List<ValidationIssue>();
            // The last piece's result description is what the whole path yields.
            var resultType = Last()?.ResultDataDescription;
            // Callers pass a non-null expected description, so this branch fires when that
            // description carries no Type.
            if (expectedDataDescription?.Type == null)
            {
                issues.Add(new ValidationIssue(this, $"Mapped data information is missing or invalid - {resultType.Name}[{resultType.Type}]", string.Empty, BreakLevel.Fatal, "Root"));
            }
            else if (!TypeIsObject(expectedDataDescription))
            {
                // These checks run only when the expected type is not object, which accepts any
                // result. A list expected but a single value produced, or the reverse, is fatal;
                // otherwise SelectValueHelper.IsSuitableType decides.
                if (expectedDataDescription.IsList && resultType?.IsList == false)
                {
                    issues.Add(new ValidationIssue(this, "Expected list of type [" + expectedDataDescription.Type.GetSimpleTypeName() + "]", string.Empty, BreakLevel.Fatal, "Root"));
                }
                else if (!expectedDataDescription.IsList && resultType?.IsList == true)
                {
                    issues.Add(new ValidationIssue(this, "Expected data of type [" + expectedDataDescription.Type.GetSimpleTypeName() + "]", string.Empty, BreakLevel.Fatal, "Root"));
                }
                else if (!SelectValueHelper.IsSuitableType(expectedDataDescription, resultType))
                {
                    issues.Add(new ValidationIssue(this, "Expecting data of type ["+expectedDataDescription.Type.GetSimpleTypeName()+"]", string.Empty, BreakLevel.Fatal, "Root")
                    {
                        ValidationCode = 42
                    });
                }
            }
            return issues.ToArray();
        }

        internal ValidationIssue[] GetValidationsForEditor(DataDescription expectedDataDescription = null)
        {
            if(Root == null)
            {
                // An empty sequence gives one fatal issue without walking anything.
                return new[] { new ValidationIssue(this, "Data must be selected", string.Empty, BreakLevel.Fatal, "Root") };
            }
            var items = Root.AsEnumerable().ToList();
            // The issues of all pieces are flattened; Item3 is the issue list in each tuple.
            var validations = GetValidationIssuesForAll(items, expectedDataDescription).SelectMany(item=>item.Item3).ToList();
            if (!validations.Any())
            {
                return new ValidationIssue[0];
            }
            // All messages are folded into one issue that carries the worst break level found,
            // with the messages joined one per line.
            var worstBreakLevel = ValidationUtilities.GetWorstBreakLevel(validations);
            var messageAll = string.Join(" " + Environment.NewLine, validations.Select(item => item.ToString()));
            return new[] { new ValidationIssue(this, "Selected path is not valid", messageAll, worstBreakLevel)
                {
                    ValidationCode = 42
                } };
        }

        private IEnumerable<(SelectValuePiece, int, List<ValidationIssue>)> GetValidationIssuesForAll(List<SelectValuePiece> pieces, DataDescription expectedType)
        {
            // Reassigned inside the lambda: each piece is looked up among the children of the
            // piece before it, so the results hold only when the pieces are enumerated once, in
            // order.
            var currentLevelData = getRootData();
            return pieces.Select((piece, index) => {
                var issues = new List<ValidationIssue>(piece.GetValidationIssues());
                // Example: for Customer.Address.City, Customer is found in the root data, Address
                // among Customer's children and City among Address's children.
                var dataItem = currentLevelData.FirstOrDefault(item => item.Name == piece.PropertyName);
                if(dataItem != null && currentLevelData.Any())
                {
                    if (index == 0)
                    {
                        // The root piece is checked against the root data type; later pieces must
                        // match the description at their level, ignoring the null and readonly
                        // flags.
                        issues.AddRange(GetValidationsForRootPiece());
                    }
                    else if (!dataItem.EqualsWithoutNullAndReadonlyCheck(piece.ResultDataDescription))
                    {
                        issues.Add(new ValidationIssue(this, SelectValueHelper.GetIncorrectTypeMessage(piece.PropertyName, dataItem.FormattedTypeName)));
                    }
                    // The expected-type checks run only for the last piece, and only when that
                    // piece was found.
                    if (index == pieces.Count - 1 && expectedType != null)
                    {
                        issues.AddRange(GetValidationsForLastPiece(expectedType));
                    }
                    // go to the next level of properties
                    currentLevelData = piece.GetChildDataDescriptions();
                }
                else
                {
                    // Once a name is missing the level becomes empty, so every piece after it is
                    // reported missing as well.
                    issues.Add(new ValidationIssue(this, $"[{piece.PropertyName}] is missing", string.Empty, BreakLevel.Fatal));
                    // we can't get inside the next level
                    currentLevelData = Array.Empty<DataDescription>();
                }
                return (piece, index, issues);
            });
        }

        public override string ToString()
        {
            // Empty string when there is no Root.
            return Root?.ToString() ?? string.Empty;
        }

        public string GetPathForPiece(string pieceId)
        {
            var piece = GetById(pieceId);
            if (piece == null)
            {
                throw new ArgumentException($"Piece with id = \"{pieceId}\" not found", nameof(pieceId));
            }
            // The names of the pieces before the target, then the target's own name. Example:
            // chain Customer, Address, City with Address's id gives Customer.Address.
            var array = Root?.AsEnumerable().TakeWhile(item => item.Id != pieceId).Select(item => item.PropertyName).ToList().Also(list => list.Add(piece.PropertyName)).ToArray() ?? new string[0];
            return string.Join(".", array);
        }

        private SubProperty[] GetRootItems(DataDescription expectedDataDescription = null, FlowStateData inputData = null)
        {
            // Root data items become sub-properties checked against the expected type and given
            // values from the input pairs; absent input becomes an empty pair array.
            var subProperties = SelectValueHelper.ToSubProperty(getRootData(), expectedDataDescription, inputData?.ToDataPairs() ?? new ServiceLayer.Services.ContextData.DataPair[0]);
            SelectValueHelper.HideSecretValuesForSubProperties(Root, subProperties);
            return subProperties;
        }

        private static bool TypeIsObject(DataDescription expectedDataDescription)
        {
            // True only for a QuameVex type whose name resolves to object; such an expectation
            // skips the list and suitability checks.
            return expectedDataDescription.Type is QuameVex && TypeUtilities.FindTypeByFullName(expectedDataDescription.Type.GetTypeName(), true) == typeof(object);
        }


        static readonly Log Log = new Log("SequenceBuilder");
    }
}
