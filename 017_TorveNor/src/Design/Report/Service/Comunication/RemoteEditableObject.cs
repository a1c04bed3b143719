/*
 * Data contract carrying a single object context ID, tagged PropertyHidden.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.Service.Comunication;

[DataContract]
public class RemoteEditableObject
{
    [DataMember]
    [PropertyHidden]
    public string ObjectContextID { get; set; }
}
