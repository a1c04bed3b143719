/*
 * Request payload for adding a diagram, with name, full type name, list flag and view. The
 * DataDescription constructor copies the first three and leaves View null.
 */
using TorveNor.Design.Flow.Mapping;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Edit.InputData.DisplayData
{
    [DataContract]
    public class AddDiagramDisplayData
    {
        public AddDiagramDisplayData()
        {

        }

        public AddDiagramDisplayData(DataDescription dataDescription)
        {
            Name = dataDescription.Name;
            FullTypeName = dataDescription.FullTypeName;
            IsList = dataDescription.IsList;
        }

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string FullTypeName { get; set; }
        [DataMember]
        public bool IsList { get; set; }
        [DataMember]
        public DiagramView View { get; set; }
    }
}
