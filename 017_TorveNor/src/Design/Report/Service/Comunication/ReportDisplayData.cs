/*
 * Holds a report definition's integration settings: integration type, service data format and
 * service reference type, copied once at construction.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using NVelocity;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Utilities.Logging;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportDisplayData
    {
        [DataMember]
        public IntegrationType IntegrationType { get; set; }
        [DataMember]
        public ServiceDataFormat ServiceDataFormat { get; set; }
        [DataMember]
        public ServiceReferenceType ServiceReferenceType { get; set; }
        /// <summary>
        /// The only constructor; it reads the three settings from reportDefinition, which must not
        /// be null or a NullReferenceException is thrown. There is no parameterless constructor.
        /// </summary>
        public ReportDisplayData(ReportDefinition reportDefinition)
        {
            IntegrationType = reportDefinition.IntegrationType;
            ServiceDataFormat = reportDefinition.ServiceDataFormat;
            ServiceReferenceType = reportDefinition.ServiceReferenceType;
        }
    }
}
