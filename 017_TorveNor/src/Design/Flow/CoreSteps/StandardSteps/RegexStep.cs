/*
 * Runs a .NET regular expression against a string input as a synchronous flow step. Depending on
 * the selected operation it produces the first match, all matches, a match flag or a replacement.
 * The pattern and the option checkbox strings are stored on the step, and each use converts the
 * strings to RegexOptions and gets a compiled Regex from a per-instance time-bound cache keyed by
 * pattern and options. Run and OutcomeScenarios walk the same group-name list, so the outputs
 * written at run time carry the names declared at design time. Match and group results are copied
 * into serializable RegexCapture, RegexMatch and RegexGroup objects.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	/// <summary>
	/// Flow step whose inputs and declared outputs both change with the chosen operation, pattern
	/// and options; the property setters raise change notices for InputData and OutcomeScenarios so
	/// the designer rebuilds them.
	/// </summary>
	[Writable]
    [AutoRegisterStep("Regular Expression", "Data", "Text")]
    [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
    [ValidationRules]
    public class RegexStep : BaseFlowAwareStep, ISyncStep, IDataConsumer
    {
        /// <summary>
        /// The only outcome this step takes; Run and OutcomeScenarios both use it, so every output
        /// hangs off this one path.
        /// </summary>
        private const string _outcomeName = "Done";
        private const string _firstMatchResultName = "Regex Match Result";
        private const string _allMatchResultName = "Regex Match Results";
        private const string _isMatchResultName = "Regex Is Match Result";
        private const string _replaceResultName = "Regex Replace Result";

        /// <summary>
        /// Per-group output names, where {0} is a name from GetGroupNames: a group named year
        /// yields "Regex Match Group: year" and an unnamed first group yields "Regex Match Group:
        /// 1".
        /// </summary>
        private const string _groupNameFormatString = "Regex Match Group: {0}";
        private const string _multipleGroupNameFormatString = "Regex Matches Group: {0}";

        /// <summary>
        /// Compiled Regex objects keyed by GetRegexCacheKey, built with a one-hour TimeSpan for
        /// both constructor arguments; Run, OutcomeScenarios and validation all go through it, so
        /// repeated queries on the same pattern avoid recompiling.
        /// </summary>
        private TimeBoundCache<string, Regex> _cachedRegexes = new TimeBoundCache<string, Regex>(new TimeSpan(1, 0, 0), new TimeSpan(1, 0, 0));
        
        [WritableValue]
        private string _regexPattern;
		[WritableValue]
        private RegexOperation _regexOperation;
        [WritableValue]
        private string[] _regexOptionsStrings = new string[0];

        /// <summary>
        /// Changing the pattern changes which group outputs exist, so OutcomeScenarios is announced
        /// along with the property itself.
        /// </summary>
        [PropertyClassification(1, "Pattern", "Regex")]
        public string RegexPattern
        {
            get { return _regexPattern; }
            set
            {
                _regexPattern = value;
                OnPropertyChanged("RegexPattern");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(2, "Options", "Regex")]
        [CheckboxListEditor(new[] {
            "Culture Invariant",
            "ECMA Script",
            "Explicit Capture",
            "Ignore Case",
            "Ignore Pattern Whitespace",
            "Multiline",
            "Right To Left",
            "Singleline"
            })]
        public string[] RegexOptionsStrings
        {
            get { return _regexOptionsStrings; }
            set
            {
                _regexOptionsStrings = value;
                // In .NET, ECMAScript may only be combined with IgnoreCase and Multiline, and any
                // other option alongside it makes the Regex constructor throw, so the set is
                // trimmed: ["ECMA Script", "Singleline", "Ignore Case"] becomes ["ECMA Script",
                // "Ignore Case"].
                if(_regexOptionsStrings.Contains("ECMA Script"))
                {
                    _regexOptionsStrings = _regexOptionsStrings.Intersect(new string[]{
                        "ECMA Script",
                        "Ignore Case",
                        "Multiline"
                    }).ToArray();
                }
                OnPropertyChanged("RegexOptionsStrings");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(2, "Operation", "Regex")]
        public RegexOperation Operation
        {
            get { return _regexOperation; }
            set
            {
                _regexOperation = value;
                OnPropertyChanged("Operation");
                // InputData is announced too, because the Replace operation adds a Replacement
                // input.
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        /// <summary>
        /// Always declares the string Input; the Replacement string is added only for Replace, and
        /// Run reads both by these exact names.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>()
                {
                    new DataDescription(
                        new QuameVex(typeof(string)),
                        "Input",
                        false, false, false)
                };
                if (_regexOperation == RegexOperation.Replace)
                {
                    inputs.Add(new DataDescription(typeof(string), "Replacement")
                    {
                        CanBeNull = false,
                    });
                }
                return inputs.ToArray();
            }
        }

        /// <summary>
        /// Builds the single Done result for the current operation; options are recomputed from the
        /// stored strings and the Regex comes from GetRegex, so a pattern already compiled by
        /// design-time queries is reused.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            ResultData resultData = new ResultData(_outcomeName);
            string input = data.Data["Input"] as string;
            RegexOptions options = GetRegexOptionsFromStrings(_regexOptionsStrings);
            Regex regex = GetRegex(_regexPattern, options);
            switch (Operation)
            {
                // Any operation value other than the three cases below gets first-occurrence
                // handling.
                default:
                case RegexOperation.FirstOccurrence:
                {
                    Match match = regex.Match(input);
                    resultData[_firstMatchResultName] = new RegexMatch(match);
                    // With ExplicitCapture unnamed groups do not capture and are not listed, so only
                    // named group outputs are produced here, matching what OutcomeScenarios declares.
                    if(regex.GetGroupNames().Length > 1)
                    {
                        var groupNames = regex.GetGroupNames();
                        // Index 0 of GetGroupNames is always the whole-match group "0", so the
                        // loop starts at 1: for (\d+)-(?<y>\d+) the names are 0, 1, y and outputs
                        // are written for 1 and y. When nothing matches, Success is false and each
                        // group output is still written, with an empty value and no captures.
                        for(int i = 1; i < groupNames.Length; i++)
                        {
                            var groupName = groupNames[i];
                            var group = match.Groups[groupName];
                            resultData[string.Format(_groupNameFormatString, groupName)] = new RegexGroup(group);
                        }
                    }
                }
                break;
                case RegexOperation.AllOccurrences:
                {
                    List<RegexMatch> matches = new List<RegexMatch>();
                    Dictionary<string, List<RegexGroup>> groups = new Dictionary<string, List<RegexGroup>>();

                    // Decided once per pattern rather than per match, since the group names do not
                    // change between matches.
                    bool shouldCaptureGroups = regex.GetGroupNames().Length > 1;

                    var groupNames = regex.GetGroupNames();

                    foreach(Match match in regex.Matches(input))
                    {
                        matches.Add(new RegexMatch(match));
                        if(shouldCaptureGroups)
                        {
                            for (int i = 1; i < groupNames.Length; i++)
                            {
                                var groupName = groupNames[i];
                                var group = match.Groups[groupName];
                                List<RegexGroup> subgroups;
                                // Each group name gets one list and every match appends exactly
                                // one entry, so with n matches each list holds n groups in match
                                // order, and the same index across lists refers to the same match.
                                if(!groups.TryGetValue(groupName, out subgroups))
                                {
                                    subgroups = new List<RegexGroup>();
                                    groups.Add(groupName, subgroups);
                                }
                                subgroups.Add(new RegexGroup(group));
                            }
                        }
                    }

                    resultData[_allMatchResultName] = matches.ToArray();
                    // With no matches the dictionary stays empty, so only the empty match array is
                    // written.
                    foreach(var groupName in groups.Keys)
                    {
                        resultData[string.Format(_multipleGroupNameFormatString, groupName)] = groups[groupName].ToArray();
                    }
                }
                break;
                case RegexOperation.IsMatch:
                resultData[_isMatchResultName] = regex.IsMatch(input);
                break;
                case RegexOperation.Replace:
                // The replacement is applied as a .NET replacement string, so $1 or ${name} in it
                // expand to captured groups.
                string replacement = data.Data["Replacement"] as string;
                resultData[_replaceResultName] = regex.Replace(input, replacement);
                break;
            }
            return resultData;
        }

        /// <summary>
        /// Declares the outputs Run will write, using the same names. When the pattern is blank or
        /// does not compile, GetRegex returns null and the two match operations declare no outputs,
        /// while IsMatch and Replace declare theirs regardless of the pattern.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>()
                {
                    new OutcomeScenarioData(_outcomeName)
                };

                switch(Operation)
                {
                    case RegexOperation.FirstOccurrence:
                    {
                        RegexOptions options = GetRegexOptionsFromStrings(_regexOptionsStrings);
                        Regex regex = GetRegex(_regexPattern, options);
                        if(regex != null)
                        {
                            scenarios[0].AddOutputData(new DataDescription(typeof(RegexMatch), _firstMatchResultName)
                            {
                                SortIndex = 0
                            });
                            if(regex.GetGroupNames().Length > 1)
                            {
                                var groupNames = regex.GetGroupNames();
                                for(int i = 1; i < groupNames.Length; i++)
                                {
                                    // SortIndex puts the match result first at 0 and each group at
                                    // its position in GetGroupNames, e.g. 1 and 2 for a pattern
                                    // with two groups.
                                    scenarios[0].AddOutputData(new DataDescription(new QuameVex(typeof(RegexGroup)), string.Format(_groupNameFormatString, groupNames[i]))
                                    {
                                        SortIndex = i
                                    });
                                }
                            }
                        }
                    }
                    break;
                    case RegexOperation.AllOccurrences:
                    {
                        RegexOptions options = GetRegexOptionsFromStrings(_regexOptionsStrings);
                        Regex regex = GetRegex(_regexPattern, options);
                        if(regex != null)
                        {
                            scenarios[0].AddOutputData(new DataDescription(typeof(RegexMatch), _allMatchResultName, true));
                            if(regex.GetGroupNames().Length > 1)
                            {
                                var groupNames = regex.GetGroupNames();
                                for(int i = 1; i < groupNames.Length; i++)
                                {
                                    scenarios[0].AddOutputData(new DataDescription(new QuameVex(typeof(RegexGroup)), string.Format(_multipleGroupNameFormatString, groupNames[i]))
                                    {
                                        IsList = true,
                                        SortIndex = i
                                    });
                                }
                            }
                        }
                    }
                    break;
                    case RegexOperation.IsMatch:
                    scenarios[0].AddOutputData(new DataDescription(new QuameVex(typeof(bool)), _isMatchResultName));
                    break;
                    case RegexOperation.Replace:
                    scenarios[0].AddOutputData(new DataDescription(new QuameVex(typeof(string)), _replaceResultName));
                    break;
                }

                return scenarios.ToArray();
            }
        }

        /// <summary>
        /// Returns null for a blank or whitespace pattern and for one the Regex constructor
        /// rejects, with the exception swallowed; callers treat null as invalid. A null from the
        /// cache counts as a miss, and only regexes that were built are stored. Compiled is added
        /// after the key is formed, so the key reflects only the chosen options.
        /// </summary>
        public Regex GetRegex(string pattern, RegexOptions options)
        {
            Regex regex = null;
            if (!string.IsNullOrWhiteSpace(pattern))
            {
                string key = GetRegexCacheKey(pattern, options);
                regex = _cachedRegexes[key];
                if (regex == null)
                {
                    try
                    {
                        regex = new Regex(pattern, options | RegexOptions.Compiled);
                    }
                    catch (Exception) { }
                    if (regex != null)
                    {
                        _cachedRegexes[key] = regex;
                    }
                }
            }
            return regex;
        }

        public string GetRegexCacheKey(string pattern, RegexOptions options)
        {
            // Appends the options as an inline regex comment: pattern a+ with IgnoreCase (value 1)
            // gives the key a+(?#1), so the same pattern with different options gets a separate
            // entry.
            return string.Format("{0}(?#{1})", pattern, (int)options);
        }

        /// <summary>
        /// Removes the spaces from each checkbox label to get the enum member name, and Enum.Parse
        /// combines comma-separated names into flags: ["Ignore Case", "Multiline"] becomes
        /// "IgnoreCase,Multiline", which is IgnoreCase | Multiline. Null or empty input gives None.
        /// </summary>
        public RegexOptions GetRegexOptionsFromStrings(string[] options)
        {
            if(options == null || options.Length == 0)
            {
                return RegexOptions.None;
            }

            return (RegexOptions)Enum.Parse(
                typeof(RegexOptions),
                string.Join(",", options.Select(s => s.Replace(" ", string.Empty)).ToArray())
                );
        }

        /// <summary>
        /// Reports a fatal issue on RegexPattern only for a non-blank pattern that fails to compile
        /// with the current options, so a blank pattern yields no issue. A successful check also
        /// leaves the compiled regex in the cache.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            if (!string.IsNullOrWhiteSpace(_regexPattern))
            {
                if (GetRegex(_regexPattern, GetRegexOptionsFromStrings(_regexOptionsStrings)) == null)
                {
                    return new ValidationIssue[] {
                        new ValidationIssue(this, "Pattern is invalid", "The regular expression pattern is invalid", BreakLevel.Fatal, "RegexPattern")
                    };
                }
            }
            return new ValidationIssue[0];
        }
    }

    /// <summary>
    /// Serializable copy of a .NET Capture's value, start index and length, so that results can
    /// leave the step without holding Regex objects.
    /// </summary>
    [DataContract]
    public class RegexCapture
    {
        [DataMember]
        public string Value { get; set; }
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public int Length { get; set; }
        public RegexCapture() { }
        public RegexCapture(Capture capture)
        {
            this.Value = capture.Value;
            this.Index = capture.Index;
            this.Length = capture.Length;
        }
    }
    /// <summary>
    /// Adds Success, so a failed first-occurrence match can be told apart from an empty one.
    /// </summary>
    [DataContract]
    public class RegexMatch : RegexCapture
    {
        [DataMember]
        public bool Success { get; set; }
        public RegexMatch() { }
        public RegexMatch(Match match) : base(match)
        {
            this.Success = match.Success;
        }
    }

    [DataContract]
    public class RegexGroup : RegexCapture
    {
        [DataMember]
        public RegexCapture[] Captures { get; set; }
        public RegexGroup() { }
        public RegexGroup(Group group) : base(group)
        {
            // Copies every capture of the group: (a)+ on aaa gives a group whose Value is the last
            // a and whose three captures sit at indexes 0, 1 and 2.
            this.Captures = group.Captures.Cast<Capture>().Select((c) => new RegexCapture(c)).ToArray();
        }
    }

	/// <summary>
	/// Editor provider attribute that names its editor type by a fixed assembly-qualified string
	/// and, for any target and member, passes it one setting, type set to input.
	/// </summary>
	public class SelectValueOnlyEditorAttribute : PropertyEditorDataProviderAttribute
	{
        public SelectValueOnlyEditorAttribute() : base("Silverdark.Designers.Common.Mapping.Editors.DataDescriptionPathEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null") { }
        public override Dictionary<string, object> GetEditorData(object target, TorveNor.Design.Properties.MemberInformation member)
        {
            return new Dictionary<string, object>()
            {
                ["type"] = "input",
            };
        }
    }
}
