using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ProjectConversion;

namespace TorveNor.ProjectConversion
{
    /// <summary>
    /// This is a representation of the exported model's flow data that will be imported into the platform
    /// </summary>
    [DataContract]
    public class ConvertedFlow
    {
        /// <summary>
        /// The unique id of the flow - Required
        /// </summary>
        [DataMember]
        public string FlowId { get; set; }
        /// <summary>
        /// The given flow name - required, min of 1 character (not null/empty/whitespace)
        /// </summary>
        [DataMember]
        public string FlowName { get; set; }
        /// <summary>
        /// Description of the flow,  -OPTIONAL
        /// </summary>
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// The tags of the flow - OPTIONAL but would be required to make sense to use
        /// </summary>
        [DataMember]
        public string[] Tags { get; set; }
        /// <summary>
        /// The flow shape/nodes - OPTIONAL but you would not have a functioning rule without these
        /// </summary>
        [DataMember]
        public ConvertedStep[] Steps { get; set; }
        /// <summary>
        /// The flow connections - OPTIONAL but you would not have a functioning rule without these
        /// </summary>
        [DataMember]
        public ConvertedConnection[] Connections { get; set; }
        /// <summary>
        /// The data that flows into the flow - OPTIONAL but you would not have a functioning rule without these
        /// </summary>
        [DataMember]
        public DataDefinition[] InputData { get; set; }
        /// <summary>
        /// The data outputs that leave the starting action and need to be manually hooked up to an outcome - OPTIONAL
        /// </summary>
        [DataMember]
        public OutcomeDefinition[] OutputData { get; set; }

        /// <summary>
        /// Returns a comma-separated list of display names of steps reached from the given step
        /// along the given outcome path; matching of ids and path names ignores case. Returns an
        /// empty string when there are no connections.
        /// </summary>
        public string GetConnections(string stepId, string outcomeName)
        {
            var resultList = new List<string>();
            if (Connections != null)
            {
                foreach (var eachConnection in Connections)
                {
                    // This query does not depend on the outer loop variable, so the same matches
                    // are gathered once per connection; the duplicate check below keeps the list
                    // unique.
                    var connectionMatch = Connections.Where(x => x.SourceStepId.Equals(stepId, StringComparison.InvariantCultureIgnoreCase)
                                                              && x.PathName.Equals(outcomeName, StringComparison.InvariantCultureIgnoreCase)).ToArray();

                    if (connectionMatch != null)
                    {
                        foreach (var eachConnectionMatch in connectionMatch)
                        {
                            // Target lookup compares ids exactly, unlike the case-insensitive
                            // source match above, and throws if Steps is null.
                            var targetStep = Steps.FirstOrDefault(x => x.UniqueStepIdForConnections == eachConnectionMatch.TargetStepId);
                            if (targetStep != null)
                            {
                                var nameToDisplay = string.IsNullOrEmpty(targetStep.StepName) ? targetStep.FullTypeName : targetStep.StepName;
                                // StepName already falls back to FullTypeName, so this check
                                // matches the name added below.
                                if (!resultList.Contains(targetStep.StepName))
                                {
                                    resultList.Add(nameToDisplay);
                                }
                            }
                        }
                    }
                }
            }

            return string.Join(", ", resultList.ToArray());
        }


        /// <summary>
        /// Returns a comma-separated list of input names on other steps whose select-value path
        /// contains the variable name; a substring match, so "Amount" also matches "TotalAmount".
        /// Steps and each step's InputData must be non-null.
        /// </summary>
        public string GetStepsUsingData(string stepId, string variableName)
        {
            var resultList = new List<string>();
            foreach (var eachStep in Steps)
            {
                if (eachStep.UniqueStepIdForConnections != stepId)
                {
                    var match = eachStep.InputData.FirstOrDefault(x => x.MappingType == InputMappingType.SelectValue && x.SelectValuePathName.Contains(variableName));
                    if (match != null)
                    {
                        var nameToDisplay = string.IsNullOrEmpty(match.Name) ? match.FullTypeName : match.Name;
                        if (!resultList.Contains(nameToDisplay))
                        {
                            resultList.Add(nameToDisplay);
                        }
                    }
                }
            }

            return string.Join(", ", resultList.ToArray());
        }

        /// <summary>
        /// Not a data member, so the image is not serialized with the flow.
        /// </summary>
        public byte[] ImageData { get; set; }

        /// <summary>
        /// Null rather than an empty string when there is no image, for null and zero-length data
        /// alike.
        /// </summary>
        public string Base64Image
        {
            get
            {
                if (ImageData != null && ImageData.Length > 0)
                {
                    return Convert.ToBase64String(ImageData);
                }
                return null;
            }
        }

        public string FlowBehavior { get; set; }

        public string RecursionPolicy { get; set; }
    }
}
