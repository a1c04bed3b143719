/*
 * Wraps an action together with the entity, folder and page it runs for, and builds the
 * ActionMessage for it on demand.
 */
using RalroRel;
using RalroRel.Helpers;
using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Messaging;
using System;

namespace ZalvoVia.Mvc.Host.Models
{
	public class MvcExecuteActionModel
	{
		private readonly string _className;

		/* Properties */ 
	    private BaseActionType action;

		public MvcExecuteActionModel() { }

	    /// <summary>
	    /// Chains to the one-argument constructor first, so the field is already set when it is
	    /// checked; a null action raises a BusinessRuleException.
	    /// </summary>
	    public MvcExecuteActionModel(BaseActionType baseAction, string entityId) : this(baseAction) {
	        this.EntityId = entityId;
	        if (action == null)
	            throw new BusinessRuleException("Action is no longer valid");
	    }

        public MvcExecuteActionModel(BaseActionType action)
		{
			this.action = action;
		}

		public MvcExecuteActionModel(BaseActionType action, string entityId, string className)
			: this(action)
		{
			EntityId = entityId;
			_className = className;

			// Here action is the parameter; a null one raises a plain Exception after the field
			// has been assigned.
			if (action == null)
			{
				throw new Exception(string.Format("Action cannot be null or empty "));
			}
		}
	    public BaseActionType BaseActionType {
	        get { return action; }
	    }
		public string ClassName
		{
			get { return _className; }
		}

		public string EntityId { get; set; }

		public string FolderId { get; set; }

		public string PageName { get; set; }

		/// <summary>
		/// Reads through the stored action, so it needs one of the constructors that take an
		/// action.
		/// </summary>
		public string ActionUniqueName { get { return BaseActionType.ActionUniqueName; } }

		public string EntityTypeName { get { return _className; } }

		private ActionMessage actionMessage;
		public ActionMessage ActionMessage
		{
			get
			{
				// Rebuilt on every read from the current EntityTypeName, EntityId and FolderId, so
				// later changes to those properties show in the next message.
				actionMessage = ActionMessageUtils.BuildActionMessage(action, EntityTypeName, EntityId, FolderId);
				return actionMessage;
			}
		}

	    public string UniqueId { get; set; }
	    public EntityAction[] EntityActionsInfo { get; set; }
	}
}
