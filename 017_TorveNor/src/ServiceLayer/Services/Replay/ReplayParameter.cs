using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Replay
{
    /// <summary>
    /// Records that the step StepNumber of a replay uses the session key ParameterName, so
    /// playback can put the value of that key in place of "[REPLACE:key]".
    /// </summary>
    [DataContract]
    [ORMEntity("replay_parameter")]
    public class ReplayParameter : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        private string replayParameterId;

        [ORMField]
        private int stepNumber;

        [ORMField]
        private string parameterName;

        [DataMember]
        [PropertyHidden]
        public string ReplayParameterId
        {
            get { return replayParameterId; }
            set { replayParameterId = value; }
        }

        [DataMember]
        public int StepNumber
        {
            get { return stepNumber; }
            set { stepNumber = value; }
        }

        [DataMember]
        public string ParameterName
        {
            get { return parameterName; }
            set { parameterName = value; }
        }
    }
}
