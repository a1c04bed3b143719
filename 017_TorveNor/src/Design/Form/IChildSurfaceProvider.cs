/*
 * Contract for a component-identified source of form session surfaces. It returns one surface by
 * id or all of them, and it pushes form data, per-surface data, hidden and disabled control ids,
 * and value-change checks into them.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
namespace TorveNor.Design.Form
{
    public interface IChildSurfaceProvider
    {
        // Component ID
        string ComponentId { get; }
        IFormSessionSurface GetSurface(string id);
        IFormSessionSurface[] GetAllSurfaces();
        void UpdateFormData(DataPair[] formData);
        void ProcessSurfaceData(IFormSessionSurface surface, FormDataDictionary formDataDictionary);
        string GetDataName(string dataName);
        void UpdateControlsState(string[] hiddenControlIds, string[] disableControlIds);
        string[] GetSurfaceDocumentIds(IDictionary<string, object> formDataDictionary);
        void UpdateSurfaceData(IDictionary<string, object> surfaceData);
        void CheckAndRaiseValueChangedEvent(bool isDataChanged);
    }
}
