/*
 * A component that is told when form data changes. It receives the changed data paths and the form
 * collection, and it carries a flag, a parameter and a data helper.
 */
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components.Page;

namespace NorbeTix.UI.Core
{
    public interface IDataDependentComponent
    {
        void FormDataChanged(string[] dataPaths, FormCollection formCollection);
        bool RunFormDataChanged { get; set; }
        object FormDataChangedParameter { get; set; }
        DataDependentComponentHelper Data { get; set; }
    }
}
