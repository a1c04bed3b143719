/*
 * Converts design-time data declarations into runtime DataDescription objects, and converts
 * between DataPair arrays and string-keyed dictionaries. Both ToDataDescription overloads look up
 * the declared type by full name through DataStructureService and return null when it cannot be
 * resolved, so callers must handle a null result. The DataPair helpers treat a null array or
 * dictionary as empty. Merge is built on ToDictionary and ToDataPairArray, so duplicate names
 * collapse and the last value wins.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Utilities.Data
{
    public static class Extenders
    {
        public static DataDescription ToDataDescription(this DataDeclaration dataDeclaration)
        {
            // A lookup that throws is logged and leaves type null, so it ends in the same null
            // return as a lookup that finds nothing.
            DecisionsType type = null;
            try
            {
                type = DataStructureService.GetDecisionsTypeByFullName(dataDeclaration.DataType);
            }
            catch (Exception e)
            {
                new Log(typeof(Extenders)).Error(e, $"could not find data type: {dataDeclaration.DataType}");
            }
            if (type == null)
            {
                return null;
            }
            // The required flag is inverted to fill the constructor position that the other
            // overload fills with CanBeNull. Only this overload also carries over the editor
            // attribute and the Index.
            return new DataDescription(type, dataDeclaration.Name, dataDeclaration.IsList, !dataDeclaration.IsRequired, false)
            {
                EditorAttribute = dataDeclaration.EditorAttribute,
                SortIndex = dataDeclaration.Index
            };
        }

        public static DataDescription ToDataDescription(this ProjectConversion.DataDefinition dataDeclaration)
        {
            DecisionsType type = null;
            try
            {
                type = DataStructureService.GetDecisionsTypeByFullName(dataDeclaration.FullTypeName);
            }
            catch (Exception e)
            {
                new Log(typeof(Extenders)).Error(e, $"could not find data type: {dataDeclaration.FullTypeName}");
            }
            if (type == null)
            {
                return null;
            }
            return new DataDescription(type, dataDeclaration.Name, dataDeclaration.IsList, dataDeclaration.CanBeNull, false);
        }

        public static Dictionary<string, object> ToDictionary(this DataPair[] pairs)
        {
            Dictionary<string, object> output = new Dictionary<string, object>();
            if (pairs != null)
            {
                foreach (DataPair pair in pairs)
                {
                    // Later pairs with the same name overwrite earlier ones, so [a=1, a=2] yields
                    // {a: 2}.
                    output[pair.Name] = pair.OutputValue;
                }
            }
            return output;
        }

        public static DataPair[] CloneData(this DataPair[] pairs)
        {
            List<DataPair> clones = new List<DataPair>();
            if (pairs != null)
            {
                foreach (DataPair dataPair in pairs)
                {
                    clones.Add(WritableHelper.Clone<DataPair>(dataPair, false));
                }
            }
            // A null input gives an empty array rather than null.
            return clones.ToArray();
        }

        public static DataPair[] ToDataPairArray(this IDictionary<string, object> data)
        {
            if (data == null)
            {
                return new DataPair[0];
            }
            return data.Select(p => new DataPair { Name = p.Key, OutputValue = p.Value }).ToArray();
        }

        /// <summary>
        /// Typed dictionaries convert directly without first being copied into an object-valued
        /// dictionary; each value is boxed into OutputValue.
        /// </summary>
        public static DataPair[] ToDataPairArray<T>(this IDictionary<string, T> data)
        {
            if (data == null)
            {
                return new DataPair[0];
            }
            return data.Select(p => new DataPair { Name = p.Key, OutputValue = p.Value }).ToArray();
        }

        /// <summary>
        /// Values in toMerge replace same-named values in current, and names found only in toMerge
        /// are added. For current [a=1, b=2] and toMerge [b=3, c=4] the result holds a=1, b=3, c=4.
        /// Either array may be null. The result is built from new dictionaries, so neither input
        /// array is changed.
        /// </summary>
        public static DataPair[] Merge(this DataPair[] current, DataPair[] toMerge)
        {
            Dictionary<string, object> currentDict = current.ToDictionary();
            Dictionary<string, object> toMergeDict = toMerge.ToDictionary();
            foreach (string key in toMergeDict.Keys)
            {
                if (currentDict.ContainsKey(key))
                {
                    currentDict[key] = toMergeDict[key];
                }
                else
                {
                    currentDict.TryAdd(key, toMergeDict[key]);
                }
            }
            return currentDict.ToDataPairArray();
        }
    }
}
