/*
 * Carries a fixed string for display together with two display flags; all three are serialized as
 * data members. Unlike the callback-based display actions, it does no server work. The
 * constructors only store the values and attach the CLI, web form, Silverlight and MVC handlers.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class DisplayStringAction : BaseActionType
    {
        private string text;
        private bool showCopyText;
        private bool canMaximize;

        /// <summary>
        /// Both flags default to false when omitted; the category is passed as null.
        /// </summary>
        public DisplayStringAction(string name, string description, string text, bool showCopyText = false, bool canMaximize = false)
            : this(name, description, null, text, showCopyText, canMaximize)
        { }

        /// <summary>
        /// Created for each instance before the constructor runs, then assigned to the base handler
        /// properties.
        /// </summary>
        private readonly TorveNor.ServiceLayer.Actions.Handlers.CLIActionHandler cliHandler = new TorveNor.ServiceLayer.Actions.Handlers.CLIActionHandler("Decisions.CLI.Host.Actions.Common.DisplayStringActionHandler");
        private readonly TorveNor.ServiceLayer.Actions.Handlers.WebFormActionHandler webHandler = new TorveNor.ServiceLayer.Actions.Handlers.WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.DisplayStringActionHandler");

        public DisplayStringAction(string name, string description, string category, string text, bool showCopyText = false, bool canMaximize = false)
            : base(name, description, category)
        {
            this.text = text;
            this.showCopyText = showCopyText;
            this.canMaximize = canMaximize;

            base.CLIActionHandler = cliHandler;
            WebFormActionHandler = webHandler;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("DisplayStringActionHandler");
            MvcActionHandler = new MvcActionHandler("DisplayStringActionHandler", true);
        }
        /// <summary>
        /// Plain backing-field properties: the setters change only this instance and do no
        /// validation.
        /// </summary>
        [DataMember]
        public string Text 
        { 
            get
            {
                return text; 
            }
            set
            {
                text = value;
            }
        }
        /// <summary>
        /// Flag carried to the display handler; false unless set by the constructor or a later
        /// assignment.
        /// </summary>
        [DataMember]
        public bool ShowCopyText 
        { 
            get 
            {
                return showCopyText; 
            }
            set
            {
                showCopyText = value;
            }
        }
        /// <summary>
        /// Flag carried to the display handler; false unless set by the constructor or a later
        /// assignment.
        /// </summary>
        [DataMember]
        public bool CanMaximize 
        { 
            get
            {
                return canMaximize; 
            }

            set
            {
                canMaximize = value;
            }
        }
    }
}
