using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Replay
{
    /// <summary>
    /// One recorded service call in a replay folder: Instructions holds the serviceCall XML
    /// (className, methodName, timeTaken, whenRun and the params). Steps sort by ReplayIndex.
    /// </summary>
    [DataContract]
    [ORMEntity("replay_step")]
    public class ReplayStep : AbstractFolderEntity, IComparable
    {
        [ORMPrimaryKeyField]
        private string replayStepId;

        [ORMField]
        private int replayIndex;

        [ORMField(typeof(TextFieldConverter))]
        private string instructions;

        [DataMember]
        [PropertyHidden]
        public string ReplayStepId
        {
            get { return replayStepId; }
            set { replayStepId = value; }
        }

        [DataMember]
        public int ReplayIndex
        {
            get { return replayIndex; }
            set { replayIndex = value; }
        }

        [DataMember]
        public string Instructions
        {
            get { return instructions; }
            set { instructions = value; }
        }

        public int CompareTo(object obj)
        {
            ReplayStep other = obj as ReplayStep;
            if (other == null)
                return 1;
            return ReplayIndex.CompareTo(other.ReplayIndex);
        }
    }
}
