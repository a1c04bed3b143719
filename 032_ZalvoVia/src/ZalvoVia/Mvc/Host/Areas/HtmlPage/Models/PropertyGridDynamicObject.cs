/*
 * Carries an arbitrary data object with its output data name and a dynamic editing context id, as
 * plain settable properties without behavior.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class PropertyGridDynamicObject
    {
        public object DataObject { get; set; }
        public string OutputDataName { get; set; }
        public string DynamicEditingContextId { get; set; }
    }
}
