/*
 * Snapshots a form session into serializable fields. The constructor copies the session's IDs and
 * asks the session for its control data, passing the session's own design-mode flag. A null
 * session makes the constructor throw when it reads the first ID.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Form
{
    [DataContract]
    public class FormSessionInfoData
    {
        public FormSessionInfoData(FormSessionInfo formSessionInfo)
        {
            FormSessionInfo = formSessionInfo;
            FormSessionInfoID = formSessionInfo.FormSessionInfoID;
            FormId = formSessionInfo.FormId;
            FlowTrackingId = formSessionInfo.FlowTrackingId;
            StepTrackingId = formSessionInfo.StepTrackingId;
            ControlData = formSessionInfo.GetControlsData(formSessionInfo.IsInDesignMode);
        }

        [DataMember]
        public string FormSessionInfoID { get; set; }

        [DataMember]
        public string FormId { get; set; }

        [DataMember]
        public string FlowTrackingId { get; set; }

        [DataMember]
        public string StepTrackingId { get; set; }

        [DataMember]
        public DataPair[] ControlData { get; set; }

        /// <summary>
        /// Keeps the source session without a DataMember, so it is left out of the data contract.
        /// </summary>
        internal FormSessionInfo FormSessionInfo { get; set; }
    }
}
