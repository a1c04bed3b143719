using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Links a step to a data path through a mapping type.
	/// </summary>
	[DataContract]
	public class StepDataInformation
	{
		[DataMember]
		public StepDataInformationType MappingType { get; set; }
		
		[DataMember]
		public string DataPath { get; set; }

        [DataMember]
        public string StepId { get; set; }
	}
}
