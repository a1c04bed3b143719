using TorveNor.ServiceLayer;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace TorveNor.Design.Report.Service.Comunication
{
    //Report validation info
    [DataContract]
    public class ReportValidationInfo
    {
        //Validation state of the filters
        [DataMember]
        public bool FiltersAreValid { get; set; }
        //Validation state of the name
        [DataMember]
        public bool HasValidName { get; set; }
        //Validation state of the columns
        [DataMember]
        public bool HasColumns { get; set; }
        //Validation state of the generated data type
        [DataMember]
        public bool HasValidGeneratedDataType { get; set; }
        //Validation state of the snapshot type name
        [DataMember]
        public bool HasValidSnapshotTypeName { get; set; }

        /// <summary>
        /// Derived on each read from the five flags above; it is not serialized.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return FiltersAreValid && HasValidName && HasColumns && HasValidGeneratedDataType && HasValidSnapshotTypeName;
            }
        }
    }
}
