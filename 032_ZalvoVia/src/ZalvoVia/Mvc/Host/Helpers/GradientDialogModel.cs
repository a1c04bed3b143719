/*
 * Carries a gradient dialog's instance and parent ids as given, plus a success callback event name
 * built from the instance id with its hyphens removed. A null instanceId makes the constructor
 * throw.
 */
using System;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;

namespace ZalvoVia.Mvc.Host.Helpers
{
	public class GradientDialogModel
	{
		public GradientDialogModel(string instanceId, string parentInstanceId)
		{
			this.InstanceId = instanceId;
			this.ParentInstanceId = parentInstanceId;
			this.SuccessCallBackEventName = "ColorDialogSuccessCallbackEvent_" + this.InstanceId.Replace("-", "");
		}

		public string ParentInstanceId { get; set; }
		public string InstanceId { get; set; }

		public string SuccessCallBackEventName = string.Empty;
	}
}
