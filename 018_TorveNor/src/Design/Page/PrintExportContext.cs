/*
 * Holds the inputs of a print export, set once in a constructor: the folder, the selected view and
 * optional runtime data pairs keyed by string. The two-argument constructor passes null runtime
 * data, so readers must allow RuntimeData to be null.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System.Collections.Generic;

namespace TorveNor.Design.Page
{
    public sealed class PrintExportContext
    {
        public PrintExportContext( string folderId, string selectedView ) : this(folderId, selectedView, null)
        {}

        public PrintExportContext( string folderId, string selectedView, Dictionary<string, DataPair[]> runtimeData)
        {
            this.FolderId = folderId;
            this.SelectedView = selectedView;
            this.RuntimeData = runtimeData;
        }

        public string SelectedView { get; private set; }

        public string FolderId { get; private set; }

        public Dictionary<string, DataPair[]> RuntimeData { get; private set; }
    }

}
