/*
 * Name, description and registration id of a report, filled from an ElementRegistration.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using NVelocity;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportInfo
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string ElementRegistrationID { get; set; }
        public ReportInfo()
        {
        }
        /// <summary>
        /// A null registration is tolerated: no exception is thrown and all three properties stay
        /// null. The id comes from ComponentRegistrationId and the description from
        /// EntityDescription.
        /// </summary>
        public ReportInfo(ElementRegistration registration)
        {
            if(registration != null)
            {
                this.Name = registration.Name;
                this.Description = registration.EntityDescription;
                this.ElementRegistrationID = registration.ComponentRegistrationId;
            }
        }
    }
}
