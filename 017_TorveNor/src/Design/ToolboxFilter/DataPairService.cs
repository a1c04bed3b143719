/*
 * Builds and reads name/value DataPair values, copies values between objects and pairs by
 * reflection, and exposes lookup lists as browsable data. LookupData reads the shared
 * LookupListFlowBehavior.AllValues table. SetPath picks a list and an optional sub name,
 * GetSubItems describes what lies under it, and GetValue returns either a leaf value or a nested
 * LookupData for the next level. Saving a LookupListExtensionData resets
 * LookupListFlowBehavior.nextCheckTime. The two LookupListFlowBehavior subclasses differ only in
 * the single output they declare.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Actions.Common;
using System.Collections.Concurrent;
using System.Reflection;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.ToolboxFilter
{
    [AutoRegisterMethodsOnClass(true, "Data", "Data Pair")]
    [ShapeImageAndColorProvider(null, "essentials|database-3.svg")]
    public class DataPairSteps
    {
        public DataPair CreateStringDataPair(string name, string value)
        {
            return new DataPair(name, value);
        }
        public DataPair CreateObjectDataPair(string name, object value)
        {
            return new DataPair(name, value);
        }
        public DataPair CreateNumberDataPair(string name, decimal value)
        {
            return new DataPair(name, value);
        }
        public DataPair CreateLogicalDataPair(string name, bool value)
        {
            return new DataPair(name, value);
        }

        public DataPair GetDataPairByName(DataPair[] dataPairs, string name)
        {
            // A null array is treated as empty. The match is exact and case-sensitive, the first
            // pair with that name wins, and the result is null when none matches.
            return (dataPairs ?? new DataPair[0]).Where(x => x.Name == name).FirstOrDefault();
        }

        [ShapeImageAndColorProvider(null, "essentials|database-3.svg")]
        [AutoRegisterMethod("Object Properties to Data Pairs")]
        public DataPair[] ObjectToDataPair(object o)
        {
            List<DataPair> datapairs = new List<DataPair>();
            // Only members whose data type passes ObjectStepsAdvanced.IsTypeAllowed are copied,
            // and a member whose value is null gets no pair at all.
            foreach (var m in DataUtilities.GetDataMemberAccessorsForClass(o.GetType()))
            {
                if (ObjectStepsAdvanced.IsTypeAllowed(m.DataType))
                {
                    // A getter that throws is swallowed, so only that member's pair is skipped and
                    // the remaining members are still read.
                    try
                    {
                        if (m.GetValue(o) != null)
                        {
                            datapairs.Add(new DataPair(m.Name, m.GetValue(o)));
                        }
                    }
                    catch { }
                }
            }
            return datapairs.ToArray();
        }
        /// <summary>
        /// Copies pair values onto public properties of Target by reflection. When SourceNames is
        /// null or empty, each pair goes to the property with its own name. When SourceNames has
        /// entries, only the pairs listed in it are copied, each to the property named at the same
        /// index in DestinationNames, and every other pair is skipped. Example: SourceNames
        /// ["a","b"] with DestinationNames ["X"] maps only a to X, so pair b is dropped.
        /// </summary>
        public static void DataPairToObject(DataPair[] DataPairs, object Target, string[] SourceNames, string[] DestinationNames)
        {
            if (DataPairs == null ||DataPairs.Length < 1 || Target == null)
            {
                return;
            }
            Dictionary<string, string> fieldMappings = new Dictionary<string, string>();
            if (SourceNames != null && DestinationNames != null)
            {
                // Source names past the end of DestinationNames get no mapping. Source names must
                // be distinct, because Dictionary.Add throws on a repeated key.
                for (int i = 0; i < SourceNames.Length; i++)
                {
                    if (i < DestinationNames.Length)
                    {
                        fieldMappings.Add(SourceNames[i], DestinationNames[i]);
                    }
                }
            }
            PropertyInfo[] ts = Target.GetType().GetProperties();
            foreach (var pair in DataPairs)
            {
                PropertyInfo pi = null;
                if (SourceNames != null && fieldMappings.ContainsKey(pair.Name))
                {
                    var name = fieldMappings[pair.Name];
                    pi = ts.FirstOrDefault(p => p.Name.Equals(name));
                }
                else if (SourceNames == null || SourceNames.Length < 1)
                {
                    var name = pair.Name;
                    pi = ts.FirstOrDefault(p => p.Name.Equals(name));

                }
                if (pi != null)
                {
                    pi.SetValue(Target, pair.OutputValue);
                }
            }
        }


    }

    [ExtensionForType(typeof(ElementRegistration))]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class LookupListExtensionData : AbstractEntityExtensionData
    {
        public override bool IsUserSettable => false;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ORMField]
        private string constantListCategoryName;

        [PropertyClassification(1, "List Category Name", "Data Location")]
        public string ConstantListCategoryName
        {
            get { return constantListCategoryName; }
            set { constantListCategoryName = value; }
        }
        /// <summary>
        /// Every save puts the shared next check time back to DateTime.MinValue, a moment already
        /// in the past.
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();
            LookupListFlowBehavior.nextCheckTime = DateTime.MinValue;
        }

    }

    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class LookupData : IDataProviderObject
    {
        /// <summary>
        /// lookupName selects the list in LookupListFlowBehavior.AllValues. When lookupSubName is
        /// set, it selects a group inside that list whose entries are named list.sub.item.
        /// </summary>
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        internal string lookupName;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        internal string lookupSubName;

        public void SetTag(string tag)
        {
        }

        /// <summary>
        /// Only the first two dot segments are kept, so "a.b.c" gives list "a" and sub "b". A path
        /// with no dot sets only the list name and leaves any earlier sub name in place.
        /// </summary>
        public void SetPath(string path)
        {
            if (path.Contains("."))
            {
                var split = path.Split('.');
                lookupName = split[0];
                lookupSubName = split[1];
            }
            else
            {
                lookupName = path;
            }
        }

        public DataDescription[] GetSubItems()
        {
            var list = new List<DataDescription>();

            if (LookupListFlowBehavior.AllValues.TryGetValue(lookupName, out var value))
            {
                if (lookupSubName != null)
                {
                    // Prefix match on "list.sub.", so only entries under this exact sub name match;
                    // the item name is the last dot segment.
                    foreach (var pair in value.Where(v => v.Name.StartsWith(lookupName + "." + lookupSubName + ".")))
                    {
                        // Entries with a null value are left out here and in the flat case below,
                        // since no runtime type can be read from them.
                        if(pair.OutputValue != null) list.Add(new DataDescription(pair.OutputValue.GetType()?.GetInnerType(), pair.Name.Split('.').Last(), pair.OutputValue is Array));
                    }
                }
                else if (value.FirstOrDefault() != null && value.FirstOrDefault().Name.Contains("."))
                {
                    // Whether the list is grouped is judged from its first entry alone. If that
                    // name has a dot, each distinct second segment becomes a nested LookupData
                    // entry. For example, Colors.Warm.Red and Colors.Cool.Blue give Warm and Cool,
                    // with NestedVariableName Colors.Warm and Colors.Cool.
                    foreach (var v in value.Select(v => v.Name.Split('.')[1]).Distinct())
                        list.Add(new DataDescription(typeof(LookupData), v) { NestedVariableName = lookupName + "." + v });
                }
                else
                {
                    foreach (var pair in value)
                    {
                        if (pair.OutputValue != null) list.Add(new DataDescription(pair.OutputValue.GetType()?.GetInnerType(), pair.Name, pair.OutputValue is Array));
                    }
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Mirrors GetSubItems. With a sub name it returns the value of list.sub.name. For a
        /// grouped list it returns a new LookupData for that group, so the caller can go one level
        /// deeper. For a flat list it matches the exact name, and an unknown list gives null.
        /// </summary>
        public object GetValue(string name)
        {
            if (LookupListFlowBehavior.AllValues.TryGetValue(lookupName, out var value))
            {
                if (lookupSubName != null)
                {
                    return value.FirstOrDefault(v => v.Name == lookupName + "." + lookupSubName + "." + name)?.OutputValue;
                }
                else if (value.FirstOrDefault() != null && value.FirstOrDefault().Name.Contains(".")) {
                    return new LookupData { lookupName = lookupName, lookupSubName = name };
                }   
                else
                {
                    return value.FirstOrDefault(v => v.Name == name)?.OutputValue;
                }
            }

            return null;
        }

        public void SetValue(string name, object value)
        {
        }

    }

    public class LookupListFlowBehaviorDataRow : LookupListFlowBehavior
    {
        /// <summary>
        /// Declares a single Done outcome carrying one DynamicDataRow named OutputRow.
        /// </summary>
        public override OutcomeScenarioData[] DefaultOutputs
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done", new DataDescription[] {
                new DataDescription(typeof(DynamicDataRow),"OutputRow", false)
            }) };
            }
        }

        public override string GetUserMessage(Flow.Flow f)
        {
            return "Lookup list flows return a single 'data row' (col name/value) will be available in all designers";
        }
    }

    public class LookupListFlowBehaviorObjectOutput : LookupListFlowBehavior
    {
        /// <summary>
        /// Same single Done outcome, with one plain object output named OutputObject.
        /// </summary>
        public override OutcomeScenarioData[] DefaultOutputs
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done", new DataDescription[] {
                new DataDescription(typeof(object),"OutputObject", false)
            }) };
            }
        }

        public override string GetUserMessage(Flow.Flow f)
        {
            return "Lookup list flows return a single 'object' (property names/values) will be available in all designers";
        }
    }
}
