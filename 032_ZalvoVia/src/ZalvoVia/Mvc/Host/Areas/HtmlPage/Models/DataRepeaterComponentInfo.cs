/*
 * Carries what a data repeater needs to render one runtime child: its id, root container, client
 * data pairs, validation setting and optional parent control. The parent can be given either as an
 * object or as bytes that are deserialized here.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Forms.SilverDataRepeaterFormComponentDesigner;
using NorbeTix.UI.Forms.UI;
using ZalvoVia.Mvc.Host.Controllers;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class DataRepeaterComponentInfo
    {
        /// <summary>
        /// The chained constructors run this one first, so these four values are always taken from
        /// childInfo.
        /// </summary>
        public DataRepeaterComponentInfo(RuntimeChildrenProviderChildInfo childInfo)
        {
            this.Id = childInfo.Id;
            this.RootContainer = childInfo.GetRootContainer();
            this.Data = childInfo.ClientData;
            this.FormValidationSetting = childInfo.FormValidationSetting;
        }

        public DataRepeaterComponentInfo(RuntimeChildrenProviderChildInfo childInfo, UserDefinedControlBase parent)
            : this(childInfo)
        {
            this.Parent = parent;
        }

        public DataRepeaterComponentInfo(RuntimeChildrenProviderChildInfo childInfo, byte[] parent)
            : this(childInfo)
        {
            // The byte array must hold a serialized UserDefinedControlBase for
            // ObjectGraphSerializer to rebuild it.
            this.Parent = ObjectGraphSerializer.Deserialize<UserDefinedControlBase>(parent);
        }

        public string Id { get; set; }
        public DataPair[] Data { get; set; }
        public UserDefinedControlBase Parent { get; set; }

        public IFormComponent RootContainer { get; set; }

        public NorbeTix.UI.Core.FormDesignerModel.FormValidationSetting FormValidationSetting { get; set; }
    }
}
