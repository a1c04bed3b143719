/*
 * Holds a folder id, a selected view and optional runtime data, all set only through the
 * constructors; the two-argument constructor chains to the three-argument one with null runtime
 * data.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System.Collections.Generic;

namespace TorveNor.Design.Page
{
    public sealed class PrintExportContext
    {
        public string SelectedView { get; private set; }
        public string FolderId { get; private set; }
        public Dictionary<string, DataPair[]> RuntimeData { get; private set; }


        public PrintExportContext(string folderId, string selectedView)
            : this(folderId, selectedView, null)
        { }

        public PrintExportContext(string folderId, string selectedView, Dictionary<string, DataPair[]> runtimeData)
        {
            FolderId = folderId;
            SelectedView = selectedView;
            // The dictionary reference is kept as given, may be null, and shares later changes
            // with the caller.
            RuntimeData = runtimeData;
        }
    }
}
