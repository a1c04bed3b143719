/*
 * Marker action for tag management. It carries no logic of its own. It attaches SilverLight and
 * MVC handler names and exposes one serialized flag, RestrictedTagsOnly, which defaults to false.
 * The two-argument constructor chains with a null category.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class ManageTagsAction : BaseActionType
	{
		public ManageTagsAction(string name, string description)
			: this(name, description, null)
		{
		}

		public ManageTagsAction(string name, string description, string category)
			: base(name, description, category)
		{
			this.SilverLightActionHandler = Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("ManageTagsActionHandler");
            this.MvcActionHandler =new MvcActionHandler("ManageTagsActionHandler", true);
		}

		/// <summary>
		/// Auto-property, so it stays false unless the creator sets it after construction.
		/// </summary>
		[DataMember]
		public bool RestrictedTagsOnly { get; set; }
	}
}
