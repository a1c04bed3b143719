using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Utilities;

namespace TorveNor.Design.Page
{
    /// <summary>
    /// What the print/export dialog edits for one page or report view: the output (an Excel
    /// output template or an output handler flow), the report views to export and the file type.
    /// The available choices are filled in by PrintExportService.SetPrintContextExportData.
    /// </summary>
    [DataContract]
    public sealed class PrintContextEx
    {
        [DataMember]
        [PropertyHidden]
        public string ContextId { get; set; }

        [DataMember]
        [PropertyHidden]
        public string FolderId { get; set; }

        [DataMember]
        [PropertyHidden]
        public string RegistrationId { get; set; }

        [DataMember]
        [PropertyHidden]
        public bool IsPage { get; set; }

        [DataMember]
        [PropertyHidden]
        public string ReportContextId { get; set; }

        [DataMember]
        [PropertyHidden]
        public string TemplateId { get; set; }

        /// <summary>
        /// The one report view to export, or null for the selected views.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string ViewToExport { get; set; }

        [DataMember]
        [PropertyHidden]
        public FlowReference[] OutputHandlers { get; set; }

        /// <summary>
        /// The report views that can be exported.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public ReportView[] Views { get; set; }

        [DataMember]
        [PropertyHidden]
        public ProcessOutputInfo[] AvailableProcessors { get; set; } = new ProcessOutputInfo[0];

        [PropertyHidden]
        public string[] AvailableProcessorNames
        {
            get { return (AvailableProcessors ?? new ProcessOutputInfo[0]).Select(p => p.Name).ToArray(); }
        }

        [DataMember]
        [SelectStringEditor(nameof(AvailableProcessorNames), SelectStringEditorType.DropdownList, false)]
        [PropertyClassification(0, "Output", new string[] { "Export" })]
        public string SelectedProcessOutputName { get; set; }

        /// <summary>
        /// The output chosen by name, or null when none is.
        /// </summary>
        [PropertyHidden]
        public ProcessOutputInfo ProcessOutputInfo
        {
            get { return (AvailableProcessors ?? new ProcessOutputInfo[0]).FirstOrDefault(p => p.Name == SelectedProcessOutputName); }
        }

        /// <summary>
        /// The template id or handler flow id of the chosen output.
        /// </summary>
        [PropertyHidden]
        public string SelectedProcessOutputId
        {
            get { return ProcessOutputInfo?.TemplateOrHandlerId; }
        }

        /// <summary>
        /// The names of Views, as the report names its views.
        /// </summary>
        [PropertyHidden]
        public string[] AvailableReportViewNames
        {
            get { return (Views ?? new ReportView[0]).Select(v => EnumUtility.GetName(typeof(ReportView), v)).ToArray(); }
        }

        [DataMember]
        [CheckboxListEditor(nameof(AvailableReportViewNames))]
        [PropertyClassification(1, "Report Views", new string[] { "Export" })]
        public string[] SelectedReportViewNames { get; set; }

        /// <summary>
        /// The views whose names are selected, in the order of Views.
        /// </summary>
        [PropertyHidden]
        public ReportView[] SelectedReportViews
        {
            get
            {
                string[] selected = SelectedReportViewNames ?? new string[0];
                return (Views ?? new ReportView[0]).Where(v => selected.Contains(EnumUtility.GetName(typeof(ReportView), v))).ToArray();
            }
        }

        [DataMember]
        [PropertyClassification(2, "File Type", new string[] { "Export" })]
        public ProcessOutputType OutputType { get; set; }
    }
}
