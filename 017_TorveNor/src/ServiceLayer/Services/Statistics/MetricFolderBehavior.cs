/*
 * Sets the actions shown on the metrics folder: a primary action that adds one MetricDefinition, a
 * primary text prompt that creates many at once, and, from the proposed actions, only those that
 * navigate to folders. CreateMetrics parses the prompt's text as one metric per line and stores
 * each parsed definition with EntityFolderID set to the literal METRICS_FOLDER_ID.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Statistics
{
	public class MetricFolderBehavior : DefaultFolderBehavior, ISystemFolderBehavior
    {
		public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			return new BaseActionType[]
				{
					new AddEntityAction(typeof(MetricDefinition), "Add Metric/SLA", null, "Add Metric/SLA")
					{
						DisplayType = ActionDisplayType.Primary
					},
					new GetStringAction("Add Metric/SLA's", null, new InvokeServiceParamMethod<string>(CreateMetrics), "Create Metrics/SLA's", "Separate each with /", null, GetTextType.LongText)
					{
						
						OkActionName = "CREATE METRICS",
						CancelActionName = null,
						DisplayType = ActionDisplayType.Primary

					}
				}.Concat(proposedActions.Where(a => a is NavigateToFolderAction)).ToArray();
		}

		/// <summary>
		/// Splitting on both CR and LF with empty entries removed means CRLF input gives no blank
		/// lines. Each line is split on '/': one part gives category General, two parts give
		/// category/name, and three or more give category/subcategory/name, with any parts after
		/// the third ignored. For example, Sales/Orders/Daily yields category Sales, subcategory
		/// Orders and metric Daily. Each definition is stored on its own, so a failure partway
		/// leaves the earlier lines stored.
		/// </summary>
		private void CreateMetrics(AbstractUserContext usercontext, string entityid, string answer)
		{
			string[] lines = answer.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in lines)
			{
				string[] parts = line.Split(new char[] { '/' });
				if (parts.Length == 1)
				{
					MetricDefinition m = new MetricDefinition();
					m.CategoryName = "General";
					m.MetricName = parts[0];
					m.EntityFolderID = "METRICS_FOLDER_ID";
					m.Store();
				}
				else if (parts.Length == 2)
				{
					MetricDefinition m = new MetricDefinition();
					m.CategoryName = parts[0];
					m.MetricName = parts[1];
					m.EntityFolderID = "METRICS_FOLDER_ID";
					m.Store();
				}
				else if (parts.Length > 2)
				{
					MetricDefinition m = new MetricDefinition();
					m.CategoryName = parts[0];
					m.SubCategoryName = parts[1];
					m.MetricName = parts[2];
					m.EntityFolderID = "METRICS_FOLDER_ID";
					m.Store();

				}
			}
		}
	}
}
