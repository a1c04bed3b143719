/*
 * Registers an editing context with the shared ContextProviderService for the current user and a
 * given provider, and keeps the id it returns; each SetContextBuilder call registers again and
 * clears IsObject.
 */
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;

namespace Welnotec.Components
{
    public class ContextEditor
    {

        public bool IsObject { get; set; }

        public string DynamicEditingContextId { get; set; }

        public int NodeCount = 0;

        public void SetContextBuilder(string contextProviderId)
        {
            IsObject = false;
            DynamicEditingContextId = ContextProviderService.Instance.RegisterEditor(UserContextHolder.GetCurrent(), contextProviderId);
        }

    }
}
