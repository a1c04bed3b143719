/*
 * Holds the Active Directory sync job's settings as edited on a form: a job name, one domain name,
 * and a flag to sync every registered domain instead.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ScheduledJob.Jobs;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
	/// <summary>
	/// Settings form for the Active Directory sync job: the domain to sync, or all registered
	/// domains.
	/// </summary>
	public class ActiveDirectorySyncData : AbstractJobData
	{
		public ActiveDirectorySyncData() { }

		public ActiveDirectorySyncData(CompositeContextProvider provider)
		{
			this.Provider = provider;
		}

		private string jobName;
		[PropertyClassification(0, "Scheduled Job Name", new string[] { "Name" })]
		public string JobName
		{
			get { return jobName; }
			set { jobName = value; }
		}

		private string domain;
		[PropertyClassification(new string[] { "Active Directory Job Information" }, "Domain", 0)]
		public string Domain
		{
			get { return domain; }
			set
			{
				domain = value;
				// Domain and AllDomains raise OnPropertyChanged with their own names on every set,
				// while JobName raises nothing.
				OnPropertyChanged("Domain");
			}
		}

		private bool allDomains;
		[PropertyClassification(new string[] { "Active Directory Job Information" }, "All Domains", 1)]
		public bool AllDomains
		{
			get { return allDomains; }
			set
			{
				allDomains = value;
				OnPropertyChanged("AllDomains");
			}
		}
	}
}
