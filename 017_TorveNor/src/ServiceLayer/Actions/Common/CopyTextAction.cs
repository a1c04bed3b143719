/*
 * Carries a text value for a client to copy, serialized as TextToCopy. Only Silverlight and MVC
 * handlers are set, and there is no server callback.
 */
using TorveNor.ServiceLayer.Actions.Handlers;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class CopyTextAction : BaseActionType
    {
        #region FIELDS

        string text;

        #endregion

        #region PROPERTIES

        [DataMember]
        public string TextToCopy
        {
            get { return text; }
            set { text = value; }
        }

        #endregion

        /// <summary>
        /// The MVC handler flag is false here, unlike most actions in this folder.
        /// </summary>
        public CopyTextAction(string name, string description, string category, string textToCopy) : base(name, description, category)
        {
            TextToCopy = textToCopy;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CopyTextToClipboardActionHandler");
            MvcActionHandler = new MvcActionHandler("CopyTextToClipboardActionHandler", false);
        }
    }
}
