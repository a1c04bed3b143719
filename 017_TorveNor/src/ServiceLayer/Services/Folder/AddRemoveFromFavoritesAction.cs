/*
 * Declares a serializable action type that passes its name, description and category to
 * BaseActionType. It takes the handler name from
 * SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName for
 * "AddRemoveFromFavoritesActionHandler".
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public class AddRemoveFromFavoritesAction : BaseActionType
    {
        public AddRemoveFromFavoritesAction(string name, string description, string category)
            : base(name, description, category)
        {
            // The handler name is fixed for every instance, whatever name, description or category
            // is given.
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("AddRemoveFromFavoritesActionHandler");
        }
    }
}
