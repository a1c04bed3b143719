/*
 * Helpers for select-value mappings, which address data by dot-separated paths such as
 * "Order.Items.First.Price". ConvertPathToPiece turns a path into a linked chain of
 * SelectValuePiece objects against a set of data descriptions, using GetPiece to build each link.
 * The suggestion and child-path helpers walk such chains to list the possible next segments. Other
 * helpers build SubProperty views of a piece's children, copy list selection and converter
 * settings from a DTO, test type compatibility and mask password values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Mapping.SelectValue
{
    public static class SelectValueHelper
    {
        public const string MASKED_VALUE = "*****";

        /// <summary>
        /// Searches depth-first for the first node that has a "piece" editor configuration value
        /// and returns the node names from here down to it, with any "[ROOT]" name dropped. For
        /// example, in ROOT &gt; Order &gt; Total with the marker on Total, the result is {"Order",
        /// "Total"}. Null means no marked node lies at or below this node.
        /// </summary>
        public static string[] GetPathForSelectMapping(ContextProviderNode provider)
        {
            if (provider.EditorConfigurationValues?.FirstOrDefault(item => item.Name == "piece") != null)
            {
                return new string[] { provider.Node.Name };
            }

            if (provider.Children?.Any() is true)
            {
                string[] subPath = provider.Children.Select(GetPathForSelectMapping)
                                                    .FirstOrDefault(item => item != null);
                if (subPath != null)
                {
                    return new string[] { provider.Node.Name }
                                        .Concat(subPath)
                                        .Where(item => item != "[ROOT]")
                                        .ToArray();
                }
            }
            return null;
        }

        /// <summary>
        /// Wraps each description as a SubProperty, passing along the expected description and the
        /// parent object that values are read from.
        /// </summary>
        public static SubProperty[] ToSubProperty(DataDescription[] dataDescriptions,
                                                  DataDescription expected = null,
                                                  object parentValues = null)
        {
            return dataDescriptions.Select(dd => new SubProperty(dd, expected, parentValues))
                                   .ToArray();
        }

        /// <summary>
        /// Works like the object overload, but values are read from data pairs.
        /// </summary>
        public static SubProperty[] ToSubProperty(DataDescription[] dataDescriptions,
                                                 DataDescription expected = null,
                                                 DataPair[] pairs = null)
        {
            return dataDescriptions.Select(dd => new SubProperty(dd, expected, pairs))
                                   .ToArray();
        }

        public static SubProperty[] GetChildProperties(this SelectValuePiece root,
                                                       DataDescription expectedDataDescription = null,
                                                       object parentValue = null)
        {
            // A null piece, or one without a result description, has no children.
            if (root?.ResultDataDescription == null)
            {
                return new SubProperty[0];
            }
            DataDescription[] childDataDescriptions = root.GetChildDataDescriptions();

            return ToSubProperty(childDataDescriptions, expectedDataDescription, parentValue);
        }

        /// <summary>
        /// The list selection type is always copied. Converter settings change only when the piece
        /// allows a type change, and a missing type name or converter name clears the converter.
        /// </summary>
        public static void Update(this SelectValuePiece piece, SelectValuePieceDto dto)
        {
            piece.ListSelectionType = dto.ListSelectionType;
            if (piece.ChangeType)
            {
                if (string.IsNullOrEmpty(dto.AsType) || string.IsNullOrEmpty(dto.ConverterName))
                {
                    piece.ClearConverter();
                }
                else
                {
                    Type type = TypeUtilities.FindTypeByFullName(dto.AsType, true);
                    piece.SetConverter(type, dto.ConverterName);
                }
            }
        }

        public static SelectValuePiece ConvertPathToPiece(DataDescription[] dataDescriptions,
                                                          string path,
                                                          out bool isSuccessfully)
        {
            if (string.IsNullOrEmpty(path))
            {
                isSuccessfully = true;
                return null;
            }
            // name holds the full dotted prefix, which is looked up at each step, so descriptions
            // are resolved by their complete path rather than by single segments. A First or Last
            // segment right after a list becomes that piece's selection type and is skipped. For
            // "Items.First.Price", the first pass looks up "Items" with next "First" and gives a
            // First piece. index then moves to 2, and name becomes "Items.First.Price" for the
            // second piece.
            string[] pathSplits = path.Split('.');
            string name = pathSplits[0];

            List<SelectValuePiece> pieces = new List<SelectValuePiece>();
            int index = 0;
            do
            {
                string nextItemPath = pathSplits.ElementAtOrDefault(index + 1);
                var piece = GetPiece(dataDescriptions, name, nextItemPath);
                // If any segment resolves to no description, the whole conversion fails with null
                // and isSuccessfully false. An empty path, by contrast, counts as success with no
                // piece.
                if (piece == null)
                {
                    isSuccessfully = false;
                    return null;
                }

                if (pieces.Count != 0)
                {
                    // Each new piece becomes the NextPiece of the previous one, and the head of
                    // the chain is returned.
                    pieces[pieces.Count - 1].NextPiece = piece;
                }
                pieces.Add(piece);

                if (nextItemPath == SelectionType.First.ToString()
                    || nextItemPath == SelectionType.Last.ToString())
                {
                    name += "." + nextItemPath;
                    index++;
                }
                index++;
                if (index < pathSplits.Length)
                {
                    name += "." + pathSplits[index];
                }
            }
            while (index < pathSplits.Length);

            isSuccessfully = true;
            return pieces.FirstOrDefault();
        }

        public static SelectValuePiece ConvertPathToPiece(DataDescription[] dataDescriptions, string path)
        {
            // The success flag is discarded, so an empty path and an unresolvable path both give
            // null here.
            return ConvertPathToPiece(dataDescriptions, path, out var _);
        }

        public static SelectValuePiece GetPiece(DataDescription[] dataDescriptions, string path, string nextItemPath = null)
        {
            DataDescription dataDescription = DataUtilities.GetDataDescription(dataDescriptions, path, DataDescriptionType.Read, true);
            if (dataDescription == null)
            {
                return null;
            }
            // First or Last is used only when the description is a list and the next segment names
            // one of them; otherwise the selection is All.
            SelectionType selectionType = SelectionType.All;
            if (dataDescription.IsList && nextItemPath != null)
            {
                if (nextItemPath == SelectionType.First.ToString())
                {
                    selectionType = SelectionType.First;
                }
                else if (nextItemPath == SelectionType.Last.ToString())
                {
                    selectionType = SelectionType.Last;
                }
            }
            return new SelectValuePiece(dataDescription)
            {
                ListSelectionType = selectionType
            };
        }

        /// <summary>
        /// The segments before the last one choose the candidates: root names when there is no
        /// prefix, otherwise the child paths of the resolved prefix, or none if it cannot be
        /// resolved. Candidates are then kept if they contain the last segment, ignoring case. For
        /// example, "ord" keeps root names containing "Ord", and "Order.to" would keep a child path
        /// such as "Order.Total".
        /// </summary>
        public static string[] GetPathSuggestions(DataDescription[] rootData, string path)
        {
            string[] splits = path.Split('.');
            string withoutLastPath = string.Join(".", splits.Take(splits.Length - 1));

            string[] paths = new string[0];
            if(string.IsNullOrEmpty(withoutLastPath))
            {
                paths = rootData.Select(item => item.Name).ToArray();
            }
            else
            {
                var piece = ConvertPathToPiece(rootData, withoutLastPath);
                if(piece != null)
                {
                    paths = GetChildPaths(piece);
                }
            }

            var last = splits.LastOrDefault();
            paths = paths.Where(item => item.IndexOf(last, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();

            return paths;
        }

        /// <summary>
        /// Children come from the last piece of the chain, and each child name is appended to the
        /// chain's full path.
        /// </summary>
        public static string[] GetChildPaths(SelectValuePiece piece)
        {
           string path = piece.ToPath();

           return piece.AsEnumerable()
                       .Last()
                       .GetChildProperties()
                       .Select(item => path + "." + item.Name)
                       .ToArray();
        }

        /// <summary>
        /// The flag becomes true only when both type names are non-empty, both resolve to types,
        /// and the expected type is assignable from the current one. In every other case the answer
        /// comes from SelveNo.IsAssignableFrom on the described types.
        /// </summary>
        public static bool IsSuitableType(DataDescription expected, DataDescription current)
        {
            bool haveDifferentTypes = false;

            if ( !string.IsNullOrEmpty(current.Type.GetTypeName()) &&
                 !string.IsNullOrEmpty(expected.Type.GetTypeName()) &&
                 TypeUtilities.FindTypeByFullName(current.Type.GetTypeName(), true) != null  &&
                 TypeUtilities.FindTypeByFullName(expected.Type.GetTypeName(), true) != null)
            {
                if (TypeUtilities.FindTypeByFullName(expected.Type.GetTypeName(), true).IsAssignableFrom(TypeUtilities.FindTypeByFullName(current.Type.GetTypeName(), true)))
                {
                    haveDifferentTypes = true;
                }
            }

            if (haveDifferentTypes)
            {
                return true;
            } 
            else
            {
                return SelveNo.IsAssignableFrom(expected.Type, current.Type);
            }
        }

        /// <summary>
        /// Replaces the resolved value with the mask for each sub-property whose path, built from
        /// root, FlowConstant.HasPasswordConstant recognises.
        /// </summary>
        public static void HideSecretValuesForSubProperties(SelectValuePiece root, SubProperty[] subProperties)
        {
            foreach (SubProperty item in subProperties)
            {
                if (FlowConstant.HasPasswordConstant(item.GetPath(root)))
                {
                    item.ResolvedValue = MASKED_VALUE;
                }
            }
        }

        /// <summary>
        /// Builds text such as "Amount must be of type [System.Int32]".
        /// </summary>
        internal static string GetIncorrectTypeMessage(string propertyName, string expectedType)
        {
            return propertyName + " must be of type [" + expectedType + "]";
        }
    }
}
