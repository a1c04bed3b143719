using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Handlers
{
	[DataContract]
	public class MvcActionHandler : ActionHandler
	{
		/// <summary>
		/// Dialog mode is on by default.
		/// </summary>
		public MvcActionHandler(string handlerName, bool isDialog = true)
		{
			this.HandlerName = handlerName;
			this.IsDialog = isDialog;
		}

		[DataMember]
		public bool IsDialog
		{
			get;
			set;
		}

		private string handlerName;
		[DataMember]
		public string HandlerName 
		{ 
			get
			{
				return this.handlerName;
			}
			set
			{
				this.handlerName = value;
			}
		}

		/// <summary>
		/// Off by default; serialized to the client alongside the handler name.
		/// </summary>
		private bool showLoadingOutsideDialog;
		[DataMember]
		public bool ShowLoadingIndicatorOutsideDialog
		{
			get
			{
				return this.showLoadingOutsideDialog;
			}
			set
			{
				this.showLoadingOutsideDialog = value;
			}
		}

		public override EntityActionType ActionType
		{
			get
			{
				return EntityActionType.Mvc;
			}
		}
	}
}
