/*
 * Lets the toolbox browse folders that hold report configurations and offers one "Run Report" step
 * per report. GetSubFolders lists folders and then adds each report as a pseudo-folder whose id is
 * "__report:" plus its registration id. When that pseudo-folder is opened, GetStepsInformation
 * finds its id in the base class's cachedFolderIds and loads the registration through the ORM.
 * GetInfoForEntity then builds the entry, and CreateStep turns its "RTG:" step id into a
 * RunReportStep.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    internal class RunReportStepFactory : AbstractORMEntityFactory<ElementRegistration>
    {
        protected override string[] RootFolderName
        {
            get { return new[] {"Integration", "Reporting"}; }
        }

        public RunReportStepFactory(string rootFolderId, bool? includeCurrentFolder = null, bool? showParentFolder = null, bool? showRootFolder = null)
            : base(rootFolderId, includeCurrentFolder, showParentFolder, showRootFolder)
        {

        }

        protected sealed override Storage<string, string>[] GetSubFolders(string folderId)
        {
            // A report pseudo-folder is a leaf, so it has no subfolders.
            if (folderId != null && folderId.StartsWith("__report:"))
            {
                return new Storage<string, string>[0];
            }

            List<Storage<string, string>> list = new List<Storage<string, string>>();

            // A null, empty or whitespace folder id lists the root folders containing reports; any
            // other id lists that folder's subfolders. A null result is treated as empty.
            if (string.IsNullOrWhiteSpace(folderId))
            {
                list.AddRange(
                    (ConfigurationStorageService.Instance.FindRootFoldersWithConfigurations(UserContextHolder.GetCurrent(), new ElementType[]
                    {
                        ElementType.Report,
                    }) ?? new Folder[0])
                    .Select(f => new Storage<string, string>(f.EntityName, f.FolderID)));
            }
            else
            {
                list.AddRange(
                    (ConfigurationStorageService.Instance.FindSubFoldersWithConfigurations(UserContextHolder.GetCurrent(), folderId, new ElementType[]
                    {
                        ElementType.Report
                    }) ?? new Folder[0])
                    .Select(f => new Storage<string, string>(f.EntityName, f.FolderID)));
            }

            ElementRegistration[] registrations = ConfigurationStorageService.Instance.FindConfigurationsInFolder(UserContextHolder.GetCurrent(), folderId, new ElementType[]
            {
                ElementType.Report
            });

            if (registrations != null && registrations.Length > 0)
            {
                foreach (ElementRegistration r in registrations)
                {
                    // For a report "Sales" with registration id "r1", this adds the label "Report:
                    // Sales" with folder id "__report:r1", listed after the real folders.
                    list.Add(new Storage<string, string>(string.Format("Report: {0}", r.EntityName), string.Format("__report:{0}", r.ComponentRegistrationId)));
                }
            }

            return list.ToArray();
        }

        public sealed override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string flowFolderId)
        {
            // Nodes with no cached folder id give null, and so an empty result.
            string folderId = cachedFolderIds != null && cachedFolderIds.ContainsKey(nodes) ? cachedFolderIds[nodes] : default(string);

            if (folderId == null || !folderId.StartsWith("__report:"))
            {
                return new FlowStepToolboxInformation[0];
            }

            // For example, "__report:r1" leaves "r1".
            string registrationId = folderId.Substring("__report:".Length);

            ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
            ElementRegistration registration = orm.Fetch(registrationId, false, false);
            return GetInfoForEntity(registration, nodes, flowId);
        }

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            // Only "RTG:" ids are handled, so "RTG:r1" runs report "r1". The nodes argument is not
            // consulted.
            if (stepId.StartsWith("RTG:"))
            {
                return new RunReportStep(stepId.Substring("RTG:".Length));
            }

            return null;
        }

        protected override FlowStepToolboxInformation[] GetInfoForEntity(ElementRegistration entity, string[] nodes, string designerEntityId)
        {
            string registrationId = entity.ComponentRegistrationId;
            ReportDefinition definition = null;
            // Any failure while loading the report is swallowed and treated like a missing
            // definition, so such a report offers no step.
            try
            {
                definition = ReportRunHelper.LoadReport(registrationId);
            }
            catch
            {
                
            }

            if (definition == null)
            {
                return new FlowStepToolboxInformation[0];
            }

            // A report named "Sales" yields the single entry "Run Report (Sales)", with step id
            // "RTG:" plus its registration id.
            return new List<FlowStepToolboxInformation>()
            {
                new FlowStepToolboxInformation("Run Report (" + entity.EntityName + ")", nodes, string.Format("RTG:{0}", registrationId))
            }.ToArray();
        }
    }
}
