/*
 * Immutable record of an element's name, registration id, folder id, element type and subtype.
 * Every property has a private setter and is set only by the constructor, so derived classes add
 * any changeable state of their own.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace NorbeTix.UI.Contexts
{
	public class DesignerInformation
	{
		public string Name { get; private set; }
		public string ElementRegistrationId { get; private set; }
		public string FolderId { get; private set; }
		public ElementType ElementType { get; private set; }
		public string ElementSubType { get; private set; }

		public DesignerInformation( string name, string elementRegistrationId, string folderId, ElementType elementType, string elementSubType )
		{
			Name = name;
			ElementRegistrationId = elementRegistrationId;
			FolderId = folderId;
			ElementType = elementType;
			ElementSubType = elementSubType;
		}
	}
}
