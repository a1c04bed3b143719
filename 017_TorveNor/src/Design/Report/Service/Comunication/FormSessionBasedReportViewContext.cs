using System;
using TorveNor.Design.Report.Service.Utils;

namespace TorveNor.Design.Report.Service.Comunication
{
	/// <summary>
	/// This report view context needs the form session in order to 
	/// give the filters the correct parameter information
	/// </summary>
	public class FormSessionBasedReportViewContext : ReportViewContext
	{
		/// <summary>
		/// Keeps the form session id so removal can check whether that form session still exists
		/// before dropping the context.
		/// </summary>
		public FormSessionBasedReportViewContext(ReportDefinition reportDefinition, String folderId, ServiceLayer.Utilities.AbstractUserContext userContext, String formSessionId)
			: base(reportDefinition, folderId, userContext) {
			this.FormSessionId = formSessionId;
		}

		public String FormSessionId { get; set; }

		public override void RemoveContextFromStorage(string sessionId)
		{
			// Only the session that owns this context may remove it; a null or empty session id
			// removes nothing.
			if (!String.IsNullOrEmpty(sessionId) && String.Compare(this.SessionId, sessionId) == 0)
			{
				// If the form session is null still then there is no way this would have come from the call to unsubscribe
				if (Form.FormService.GetFormSessionInfo(this.FormSessionId) == null)
				{
					// Removal happens only when the form session lookup returns null, so a context
					// whose form session is still live stays in storage.
					ReportViewContextStorage.Remove(this.ContextId);
				}
			}
		}
	}
}
