using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace RalroRel.Services.Data
{

    [Serializable]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ws/2005/05/envelope/none")]
    [XmlRoot(Namespace = "http://schemas.microsoft.com/ws/2005/05/envelope/none", IsNullable = false)]
    public class Fault
    {
        public FaultCode Code { get; set; }
        public FaultReason Reason { get; set; }
        public FaultDetail Detail { get; set; }

        public Exception ToException()
        {
            // The framework fault's message is preferred when present. Otherwise the reason text
            // is used, which may be null.
            if (Detail?.FrameworkFault?.Message != null)
                return new Exception(Detail.FrameworkFault.Message);
            return new Exception(Reason?.Text?.Value);
        }

        /// <summary>
        /// Returns null for any input that does not deserialize as a Fault, including null or
        /// malformed XML. It never throws.
        /// </summary>
        internal static Fault FromXml(string xml)
        {
            Fault result = null;
            try
            {
                using (TextReader r = new StringReader(xml))
                {
                    try
                    {
                        result = (Fault)new XmlSerializer(typeof(Fault)).Deserialize(r);
                    }
                    catch (InvalidOperationException)
                    {
                        // Failed to deserialize as a fault
                    }
                }
            }
            catch (Exception)
            {
                // Was not fault
            }
            return result;
        }
    }

    [Serializable]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ws/2005/05/envelope/none")]
    public class FaultCode
    {
        public string Value { get; set; }
    }

    [Serializable]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ws/2005/05/envelope/none")]
    public class FaultReason
    {
        public FaultReasonText Text { get; set; }
    }

    [Serializable]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ws/2005/05/envelope/none")]
    public class FaultReasonText
    {
        /// <summary>
        /// Maps the xml:lang attribute, which is why it is qualified in the XML namespace.
        /// </summary>
        [XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.w3.org/XML/1998/namespace")]
        public string lang { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    [Serializable]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ws/2005/05/envelope/none")]
    public class FaultDetail
    {
        /// <summary>
        /// This element lives in the data-contract namespace, not the envelope namespace, so both
        /// are needed for deserialization to match.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities")]
        public FrameworkFault FrameworkFault { get; set; }
    }

    [Serializable]
    [DesignerCategory("code")]
    [XmlRoot(Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities", IsNullable = false)]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities")]
    public class FrameworkFault
    {
        /// <summary>
        /// The fault code read from XML. Values must fit an unsigned 16-bit range or
        /// deserialization fails.
        /// </summary>
        public ushort ErrorCode { get; set; }
        public string Message { get; set; }
    }
}
