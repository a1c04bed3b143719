/*
 * Declares an action that opens the conversion mappings editor; it holds only a name and a
 * description and hands handling to its MVC handler.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class ShowConversionMappingsEditorAction : BaseActionType
    {
        public ShowConversionMappingsEditorAction(string name, string description)
            : base(name, description)
        {
            this.MvcActionHandler = new MvcActionHandler("ShowConversionMappingsEditorActionHandler", true);
        }

    }


}
