/*
 * Serializable position and size of one flow step, identified by StepId, with X, Y, Width and
 * Height held as integers.
 */
using System.Runtime.Serialization;


namespace TorveNor.Design.Flow
{
    [DataContract]
    public sealed class FlowStepPositionInfo
    {
        [DataMember]
        public string StepId
        {
            get;
            set;
        }

        [DataMember]
        public int X
        {
            get;
            set;
        }

        [DataMember]
        public int Y
        {
            get;
            set;
        }

        [DataMember]
        public int Width
        {
            get;
            set;
        }

        [DataMember]
        public int Height
        {
            get;
            set;
        }

    }
}
