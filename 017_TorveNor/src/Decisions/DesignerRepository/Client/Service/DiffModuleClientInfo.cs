/*
 * Holds the result of comparing one module's client and server state, keeps the latest result in a
 * static slot shared across the process, and exposes its per-resource differences as a report data
 * source. A caller stores a comparison with ModuleDifferencesHandler.SetModuleDifferences.
 * DiffResourcesDataSource then reads the stored array each time the report asks for rows. The
 * report therefore shows whatever was set last, until Clear swaps in an empty comparison.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Runtime.Serialization;

namespace Decisions.DesignerRepository.Client.Service
{
  [Writable]
  [DataContract]
  public class DiffModuleClientInfo
  { 
    public DiffModuleClientInfo() {
      // Starting with an empty array means a fresh instance yields zero report rows instead of a
      // null array.
      this.ResourcesDifferences = new DiffResourceClientInfo[] { };
    }

    [WritableValue]
    [DataMember]
    public String ModuleName { get; set; }
    [WritableValue]
    [DataMember]
    public String BranchName { get; set; }
    [WritableValue]
    [DataMember]
    public String RevisionIdOnClient { get; set; }
    [WritableValue]
    [DataMember]
    public String RevisionIdOnServer { get; set; }
    [WritableValue]
    [DataMember]
    public DateTime? LastCheckinDateOnServer { get; set; }
    [WritableValue]
    [DataMember]
    public String LastCheckinByOnServer { get; set; }
    [WritableValue]
    [DataMember]
    public DateTime? LastCheckinDate { get; set; }
    [WritableValue]
    [DataMember]
    public DateTime? LastCheckoutDate { get; set; }
    [WritableValue]
    [DataMember]
    public DateTime? CalculatedDate { get; set; }
    [WritableValue]
    [DataMember]
    public DiffResourceClientInfo[] ResourcesDifferences { get; set; }
  }

  public class ModuleDifferencesHandler {
    /// <summary>
    /// There is one instance for the whole process, and SetModuleDifferences replaces it by
    /// reference rather than copying it.
    /// </summary>
    private static DiffModuleClientInfo moduleDifferences = new DiffModuleClientInfo();
    public static void SetModuleDifferences(DiffModuleClientInfo diff) {
      moduleDifferences = diff;
    }
    /// <summary>
    /// Returns the array held by the current instance, so callers see changes made to that instance
    /// after the call.
    /// </summary>
    public static DiffResourceClientInfo[] GetResourceDifferences() {
      return moduleDifferences.ResourcesDifferences;
    }
    public static DiffModuleClientInfo GetModuleDifferences() {
      return moduleDifferences;
    }
    /// <summary>
    /// Replaces the stored comparison with a new empty one, so the report returns zero rows until
    /// the next SetModuleDifferences.
    /// </summary>
    public static void Clear() {
      moduleDifferences = new DiffModuleClientInfo();
      moduleDifferences.ResourcesDifferences = new DiffResourceClientInfo[] { };
    }
  }

  [TorveNor.Design.Report.AutoRegisterReportElement("Repository Different Resources", "Infrastructure")]
  public class DiffResourcesDataSource : TorveNor.Design.Report.ObjectCustomDataSource<DiffResourceClientInfo>

  {
    /// <summary>
    /// Hands back the stored array itself as object[] through array covariance; an empty comparison
    /// gives an empty report.
    /// </summary>
    public override object[] GetObjectsForReport() {
      DiffResourceClientInfo[] resources = ModuleDifferencesHandler.GetResourceDifferences();
      return resources;
    }
    public override bool FlattenRelatedObjects {
      get {
        return false;
      }
    }
  }
}
