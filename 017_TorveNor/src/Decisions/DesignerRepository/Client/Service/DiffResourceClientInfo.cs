/*
 * Describes one resource in a client/server module comparison. It extends the shared file record
 * with the client's copy of the values and with flags saying where the resource exists. The copy
 * constructor seeds the inherited fields from an existing record. The caller then fills in the
 * client-side fields and flags.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Runtime.Serialization;


namespace Decisions.DesignerRepository.Client.Service {
  [Writable]
  [DataContract]
  public class DiffResourceClientInfo : ModuleInfoFile
  {
    public DiffResourceClientInfo()
    {
    }
    /// <summary>
    /// Copies only the eight inherited fields listed; every client-side field and flag keeps its
    /// default of false or null.
    /// </summary>
    public DiffResourceClientInfo(ModuleInfoFile moduleInfo)
    {
      Name = moduleInfo.Name;
      TypeName = moduleInfo.TypeName;
      Id = moduleInfo.Id;
      ModifiedOnRevisionId = moduleInfo.ModifiedOnRevisionId;
      ModifiedBy = moduleInfo.ModifiedBy;
      ModifiedDate = moduleInfo.ModifiedDate;
      Path = moduleInfo.Path;
      ModifiedByMachine = moduleInfo.ModifiedByMachine;
    }

    [WritableValue]
    [DataMember]
    public bool OnlyOnClient { get; set; }
    [WritableValue]
    [DataMember]
    public bool OnlyOnServer { get; set; }
    [WritableValue]
    [DataMember]
    public bool OnBothSides { get; set; }
    [WritableValue]
    [DataMember]
    public bool DeletedOnClient { get; set; }
    [WritableValue]
    [DataMember]
    public String Status { get; set; }
    [WritableValue]
    [DataMember]
    public String RevisionIdOnClient { get; set; }
    [WritableValue]
    [DataMember]
    public String NameOnClient { get; set; }
    [WritableValue]
    [DataMember]
    public String PathOnClient { get; set; }
    [WritableValue]
    [DataMember]
    public String ModifiedByOnClient { get; set; }
    [WritableValue]
    [DataMember]
    public DateTime? ModifiedDateOnClient { get; set; }
    [WritableValue]
    [DataMember]
    public DateTime? UploadDateOnClient { get; set; }
    [WritableValue]
    [DataMember]
    public DateTime? DownloadDateOnClient { get; set; }

    /// <summary>
    /// Reads the flags in a fixed order, so the first true one wins: OnlyOnClient and OnlyOnServer
    /// both true gives "Only On Client", and all three false gives "N/A".
    /// </summary>
    [WritableValue]
    [DataMember]
    public string Side { get {
        if (OnlyOnClient) return "Only On Client";
        if (OnlyOnServer) return "Only On Server";
        if (OnBothSides) return "On Client & Server";
        return "N/A";
      }
      // The empty setter lets the member be assigned, but any assigned text is dropped and the
      // getter recomputes it from the flags.
      set { }
    }


  }

}
