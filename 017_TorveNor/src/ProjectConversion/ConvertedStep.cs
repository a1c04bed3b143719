using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion
{
    /// <summary>
    /// One node of a flow diagram: its type, inputs, outcomes, settings and position.
    /// </summary>
    [DataContract]
    public class ConvertedStep
    {
        /// <summary>
        /// Used to help visually recreate the flow diagram so that the connections will be drawn in the appropriate places, and 'ConvertedConnections' can know what node/step id a connection is coming from/going to, also note that there may be steps in your flow that have the same name that exists in the system more than once (think shuffle) so this is how we figure out who is who -required
        /// </summary>
        [DataMember]
        public string UniqueStepIdForConnections { get; set; }

        /// <summary>
        /// The step/node's friendly name, falls back to the full type name when not set -OPTIONAL
        /// </summary>
        [DataMember]
        public string StepName
        {
            // Never returns an empty name while FullTypeName is set, so callers see the type name
            // for unnamed steps.
            get
            {
                if (string.IsNullOrEmpty(stepName))
                {
                    return FullTypeName;
                }
                return stepName;
            }
            set
            {
                stepName = value;
            }
        }

        /// <summary>
        /// Backing field holding the name as given, which may be null or empty.
        /// </summary>
        private string stepName;

        /// <summary>
        /// The type name of the step, you can find this in the 'FullName' in the little ip info dialog box at the designer itself in the flow at run time. -required
        /// </summary>
        [DataMember]
        public string FullTypeName { get; set; }

        /// <summary>
        /// The data that flows into the step/node and maps to it at the designer level -OPTIONAL 
        /// </summary>
        [DataMember]
        public StepInput[] InputData { get; set; }

        /// <summary>
        /// The data outputs that leave the step/node and needs to be mapped so that successful use cases can get the data. -OPTIONAL
        /// </summary>
        [DataMember]
        public OutcomeDefinition[] OutcomeData { get; set; }

        /// <summary>
        /// Global named value 'simple' configuration items -OPTIONAL
        /// </summary>
        [DataMember]
        public StepInput[] StepProperties { get; set; }

        /// <summary>
        /// The X position of the node/step on the flow diagram -OPTIONAL
        /// </summary>
        [DataMember]
        public int X { get; set; }

        /// <summary>
        /// The Y position of the node/step on the flow diagram -OPTIONAL
        /// </summary>
        [DataMember]
        public int Y { get; set; }
    }
}
