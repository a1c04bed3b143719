/*
 * Describes how an MVC handler runs an action: by handler name, whether in a dialog, whether on
 * the server, and whether a loading indicator shows outside the dialog. All four are serialized
 * data members.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Handlers
{
	[DataContract]
	public class MvcActionHandler : ActionHandler
	{
		/// <summary>
		/// Dialog mode is on by default, and so is running the handler on the server.
		/// </summary>
		public MvcActionHandler(string handlerName, bool isDialog = true, bool serverSide = true)
		{
			this.HandlerName = handlerName;
			this.IsDialog = isDialog;
			this.ServerSide = serverSide;
		}

		[DataMember]
		public bool IsDialog
		{
			get;
			set;
		}

		[DataMember]
		public bool ServerSide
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
		/// The constructor does not set this, so it starts false.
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
