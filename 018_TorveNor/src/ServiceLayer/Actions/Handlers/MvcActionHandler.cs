/*
 * Action handler for the Mvc action type, holding a handler name, a dialog flag, and whether the
 * loading indicator shows outside the dialog.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;


namespace TorveNor.ServiceLayer.Actions.Handlers
{
    [DataContract]
	public class MvcActionHandler : ActionHandler
	{
		private string handlerName;
		private bool showLoadingOutsideDialog;
		
		/// <summary>
		/// isDialog defaults to true and ShowLoadingIndicatorOutsideDialog starts false; Equals is
		/// not overridden, so instances compare by reference.
		/// </summary>
		public MvcActionHandler(string handlerName, bool isDialog = true)
		{
			HandlerName = handlerName;
			IsDialog = isDialog;
		}

		[DataMember]
		public bool IsDialog { get; set; }

		[DataMember]
		public string HandlerName { get { return handlerName;  } set { handlerName = value;}}

		[DataMember]
		public bool ShowLoadingIndicatorOutsideDialog { get { return showLoadingOutsideDialog; } set { showLoadingOutsideDialog = value; } }

		public override EntityActionType ActionType
		{ get { return EntityActionType.Mvc; } }
	}
}
