/*
 * Base type for form events, holding the parent component and surface IDs that every subclass
 * inherits. The KnownType list lets the data contract serializer accept each listed subclass
 * wherever this base type is declared, such as the holder's Events array. A new subclass sent
 * through such a member needs its own entry here.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.Design.Form
{
    [Writable]
    [DataContract]
    [KnownType(typeof(DranoFenControlEvent))]
    [KnownType(typeof(ValidationChangedEvent))]
    [KnownType(typeof(CustomValidationChangedEvent))]
    [KnownType(typeof(ClearValidationIssuesEvent))]
    [KnownType(typeof(NextInstructionEvent))]
    [KnownType(typeof(NextFormInstructionEvent))]
    [KnownType(typeof(OutcomeRuleEvent))]
    [KnownType(typeof(NewFormDataEvent))]
    [KnownType(typeof(NewFormDataWithHideLoadingIndicatorEvent))]
    [KnownType(typeof(VisibiltyEvent))]
    [KnownType(typeof(EnabledEvent))]
    [KnownType(typeof(RefreshEvent))]
	public class DecisionsFormInfoServerEvent : IPlatformEvent, ILocalPlatformEvent
    {
	    [WritableValue]
	    [DataMember]
		public string ParentComponentId { get; set; }

		[WritableValue]
		[DataMember]
		public string SurfaceId { get; set; }
    }
}
