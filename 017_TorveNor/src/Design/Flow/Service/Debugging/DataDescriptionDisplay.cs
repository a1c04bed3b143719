using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging
{
    /// <summary>
    /// Displays <see cref="Mapping.DataDescription"/> value. 
    /// </summary>
    [DataContract]
    public class DataDescriptionDisplay
    {

        private string flowName;
        private string name;
        private string valueDescription;
        private int elementsContained;
        private bool isArray;

        /// <summary>
        /// Fills every backing field in one call. The parameterless constructor leaves them at
        /// their defaults (null strings, zero count, false) until the data contract setters run.
        /// </summary>
        public DataDescriptionDisplay(string flowName, string name, string valueDescription, int elementsContained, bool isArray)
        {
            this.flowName = flowName;
            this.name = name;
            this.valueDescription = valueDescription;
            this.elementsContained = elementsContained;
            this.isArray = isArray;
        }

        /// <summary>
        /// Kept so serializers that need a parameterless constructor can create the object before
        /// assigning the data members.
        /// </summary>
        public DataDescriptionDisplay()
        {

        }
        /// <summary>
        /// Name of the flow that contains the <see cref="Mapping.DataDescription"/>. 
        /// </summary>

        [DataMember]
        public string FlowName
        {
            get { return flowName; }
            set { flowName = value; }
        }

        /// <summary>
        /// Name of the <see cref="Mapping.DataDescription"/> (this is not display name, but the actual name). 
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Description of the value that is being displayed.
        /// </summary>
        [DataMember]
        public string ValueDescription
        {
            get { return valueDescription; }
            set { valueDescription = value; }
        }

        /// <summary>
        /// When <see cref="IsArray"/> value is true this tells how many elements are contained within this property (value of this property)
        /// </summary>
        [DataMember]
        public int ElementsContained
        {
            // Only meaningful when IsArray is true. For a non-array value the count is not
            // interpreted by this class.
            get { return elementsContained; }
            set { elementsContained = value; }
        }

        /// <summary>
        /// When true then the data that will be displayed is array. 
        /// </summary>
        [DataMember]
        public bool IsArray
        {
            get { return isArray; }
            set { isArray = value; }
        }
    }
}
