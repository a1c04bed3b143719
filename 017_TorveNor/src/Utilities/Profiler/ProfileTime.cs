/*
 * One timing sample: a duration in milliseconds and the DateTime it was taken, serialized as a
 * data contract.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.Profiler
{
    [DataContract]
    public class ProfileTime
    {
        public ProfileTime()
        {}


        double _milliseconds;
        [DataMember]
        public double Milliseconds
        {
            get { return _milliseconds; }
            set { _milliseconds = value; }
        }

        [DataMember]
        public DateTime When { get; set; }

    }
}
