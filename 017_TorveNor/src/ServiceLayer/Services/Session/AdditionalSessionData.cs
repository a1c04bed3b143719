/*
 * A serializable data contract that carries client details for one session: the session id, a
 * time-translation flag, machine name, OS, line-feed type, culture, the time zone the client gave,
 * and a set of action types. Every property is a DataMember, so each one travels with the object
 * when it is serialized.
 */
namespace TorveNor.ServiceLayer.Services.Session
{
    using System.Runtime.Serialization;

    using TorveNor.Design.Flow.CoreSteps.StandardSteps;
    using TorveNor.ServiceLayer.Actions;

    [DataContract]
    public class AdditionalSessionData
    {
        private string sessionId;
        private bool noTimeTranslate;
        private string machineName;
        private string os;
        /// <summary>
        /// When the object is built through its constructor, ActionType starts as an empty array
        /// rather than null. A setter or serialized data can still replace it.
        /// </summary>
        private EntityActionType[] _actionType = new EntityActionType[0];

        public AdditionalSessionData()
        { }

        [DataMember]
        public string SessionId
        {
            get { return this.sessionId; }
            set { this.sessionId = value; }
        }

        [DataMember]
        public bool NoTimeTranslate
        {
            get { return this.noTimeTranslate; }
            set { this.noTimeTranslate = value; }
        }

        [DataMember]
        public string MachineName
        {
            get { return this.machineName; }
            set { this.machineName = value; }
        }

        [DataMember]
        public string Os
        {
            get { return this.os; }
            set { this.os = value; }
        }

        [DataMember]
        public LineFeedType UserLineFeedType { get; set; }

        [DataMember]
        public string UserCulture { get; set; }

        /// <summary>
        /// Time zone the client gave for this session (AccountService.SpecifySessionTimezone).
        /// </summary>
        [DataMember]
        public string TimeZoneId { get; set; }

        [DataMember]
        public EntityActionType[] ActionType
        {
            get { return this._actionType; }
            set { this._actionType = value; }
        }

    }
}
