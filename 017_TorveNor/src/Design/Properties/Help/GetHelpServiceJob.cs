/*
 * Downloads toolbox help entries from the help service and stores them locally as a
 * self-rescheduling background job. Initialize queues the first run two minutes out, and a run
 * that gets past the download requeues itself 24 hours later, even after an exception. A download
 * is applied only when no edition record exists for its version. Entries the user edited locally
 * are kept. The edition record is stored after the entries, so a version counts as installed only
 * once the whole loop has finished.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System;
using System.Linq;
using Newtonsoft.Json;

namespace TorveNor.Design.Properties.Help
{
	public class GetHelpServiceJob : IThreadJob, IInitializable
	{
        private static readonly Log log = new Log("HelpDataJob");

		public string Id => "GetHelp";
		
		public void Run()
		{
			try
			{
				log.Debug("ThreadJob run: Get help");
				HelpDataServiceRest rest = new HelpDataServiceRest();
				ToolboxHelpResponse jobHelpResource = JsonConvert.DeserializeObject<ToolboxHelpResponse>(rest.CallGetAllHelp());

				if (jobHelpResource?.HelpData == null)
				{
					// No help data to download.
					log.Debug("No help data present or help server is not contactable.");
					return;
				}

				if (ShouldUpdate(jobHelpResource))
				{
					log.Debug("ThreadJob run: Store Acquired Help Data");
					UpdateLocalToolboxes(jobHelpResource);
					new ORM<ToolboxHelpEdition>().Store(new ToolboxHelpEdition
					{
						Version = jobHelpResource.Version,
						InstalledOn = DateTime.Now
					});
				}
			}
			catch (Exception ex)
			{
				log.Debug(ex.ToString());
				log.Warn("Download Step Help failed because no help is available or help server is not contactable.");
			}

			log.Debug("ThreadJob run: Requeue");
			ThreadJobService.AddToQueue(DateUtilities.Now().AddHours(24), this);
		}

		private static void UpdateLocalToolboxes(ToolboxHelpResponse response)
		{
			ORM<ToolboxHelp> toolboxHelpORM = new ORM<ToolboxHelp>();
			foreach (ToolboxHelp serverHelp in response.HelpData)
			{
				var stored = toolboxHelpORM.Fetch(serverHelp.ToolboxHelpId, false, false);

				// A server entry replaces the local row when there is none or when the local one
				// is not marked as edited, so user edits survive later downloads.
				if (stored == null || !stored.IsEdited)
				{
					toolboxHelpORM.Store(serverHelp);
				}
			}
		}

		private static bool ShouldUpdate(ToolboxHelpResponse response)
		{
			ORM<ToolboxHelpEdition> editionORM = new ORM<ToolboxHelpEdition>();
			// Asks for at most one edition row with a matching version; finding any row means this
			// version was installed already.
			return editionORM
				.Fetch(new WhereCondition[] { new FieldWhereCondition("version", QueryMatchType.Equals, response.Version) }, 1)
				.FirstOrDefault() == null;
		}

		public void Initialize()
		{
			log.Debug("Initial queue Gethelp thread job");
			ThreadJobService.AddToQueue(DateUtilities.Now().AddMinutes(2), this);
		}
	}
}
