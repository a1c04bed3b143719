/*
 * Container bound to a form id that returns its configuration data as DataPairs.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Forms;

namespace NorbeTix.UI.Forms
{
    public interface IFormBasedContainer
    {
        string FormId { get; set; }
        DataPair[] GetConfigurationData();
    }
}
