/*
 * Describes an action that opens the data structure designer. It carries the structure type name
 * and names the same handler, EditDataStructureActionHandler, for both the SilverLight and the MVC
 * client.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Opens the data structure designer on a new structure of the given type; the client's
    /// handler reads the type from DataStructureTypeName.
    /// </summary>
    [DataContract]
    public class EditDataStructureAction : BaseActionType
    {
        [DataMember]
        public string DataStructureTypeName { get; set; }

        public EditDataStructureAction(string name, string description, string category, string dataStructureTypeName)
            : base(name, description, category)
        {
            this.DataStructureTypeName = dataStructureTypeName;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditDataStructureActionHandler");
            this.MvcActionHandler = new MvcActionHandler("EditDataStructureActionHandler", false);
        }

        public static EditDataStructureAction CreateAction(string name, string description, string category, string subCategory, string dataStructureTypeName)
        {
            // The sub-category is not a constructor parameter, so the initializer sets it once
            // construction is done.
            return new EditDataStructureAction(name, description, category, dataStructureTypeName) { SubCategory = subCategory };
        }
    }
}
