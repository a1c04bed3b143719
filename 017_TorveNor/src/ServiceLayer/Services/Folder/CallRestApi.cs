using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// This action asks for parameters to call a REST API at the given base uri
    /// </summary>
    [DataContract]
    public class CallRestApi : GetStringAction
    {

        //this is the action constructor
        public CallRestApi(string name, string description, string category, string restBaseurl, string parameters) :
            base(name, description, category, null, "Enter parameters", "Input parameters :", parameters, GetTextType.LongText)
        {
            // Kept as a DataMember, so the base URI is carried with the serialized action.
            RestBaseUri = restBaseurl;
            // Marks this action as one that adds Folder items.
            this.ActionAddsType = typeof(Folder);
            // Parameters may come prefilled from the constructor, but the user cannot submit them
            // empty.
            this.EnforceNotEmptyRule = true;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CallRestApiActionHandler");
            this.MvcActionHandler = new MvcActionHandler("CallRestApiActionHandler", true);
            this.OkActionName = "CALL REST API";
            this.CancelActionName = null;
        }

        // get/set methods
        [DataMember]
        public string RestBaseUri { get; set; }
    }
}
