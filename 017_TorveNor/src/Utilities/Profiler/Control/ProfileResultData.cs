using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.Profiler.Control
{
    /// <summary>
    /// One profiler result of a session, with the session's name, machine and start time: a row of
    /// the profile results report and the entity its rows open (by Id, the id of the result).
    /// </summary>
    [DataContract]
    public class ProfileResultData : IPlatformEntity
    {
        [DataMember]
        public ProfileResult Result { get; set; }

        [DataMember]
        public string Id
        {
            get { return Result?.Id; }
            set { }
        }

        [DataMember]
        public string ProfileSessionName { get; set; }

        [DataMember]
        public string ComputerName { get; set; }

        [DataMember]
        public string IpAddress { get; set; }

        [DataMember]
        public DateTime StartedOn { get; set; }

        public string GetEntityShortName()
        {
            return Result?.ProfileName ?? ProfileSessionName;
        }

        public string GetEntityDescription()
        {
            return string.Format("{0} ({1}, {2} {3})", Result?.ProfileName, ProfileSessionName, ComputerName, IpAddress);
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }
    }
}
