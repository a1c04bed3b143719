using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Runtime;
using TorveNor.ServiceLayer.Services.ContextData;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TorveNor.ServiceLayer.Actions.Handlers
{
    [DataContract]
    public class MvcActionHandler : ActionHandler
    {
        private string handlerName;
        private bool showLoadingOutsideDialog;

        /// <summary>
        /// isDialog defaults to true, so handlers open as dialogs unless told otherwise.
        /// </summary>
        public MvcActionHandler(string handlerName, bool isDialog = true)
        {
            this.HandlerName = handlerName;
            this.IsDialog = isDialog;
        }

        /// <summary>
        /// Should the client see if this is a dialog? Or a new window 
        /// </summary>
        [DataMember]
        public bool IsDialog
        {
            get;
            set;
        }

        /// <summary>
        /// From the global.asax we can call a handler.
        ///  HandlerName should match the name of the handler for routing purposes
        /// </summary>    
        [DataMember]
        public string HandlerName
        {
            get
            {
                return handlerName;
            }
            set
            {
                handlerName = value;
            }
        }


        [DataMember]
        public bool ShowLoadingIndicatorOutsideDialog
        {
            get
            {
                return showLoadingOutsideDialog;
            }
            set
            {
                showLoadingOutsideDialog = value;
            }
        }

        public override EntityActionType ActionType
        {
            get { return EntityActionType.Mvc; }
        }
    }
}
