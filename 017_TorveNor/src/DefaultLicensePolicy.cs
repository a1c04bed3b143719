using System;
using TorveNor.LicensingCore;

namespace TorveNor
{
	/// <summary>
	/// Policy of an unlicensed installation, registered by LicensePolicyRegistry when no signed
	/// licensing plugin is loaded. It holds no licence: no action a licence sells is allowed, and it
	/// reports itself as expired, so remote addresses and further sessions are refused.
	/// </summary>
	public class DefaultLicensePolicy : ILicensePolicy
	{
		private static Log log = new Log("Licensing");

		public void OnStart()
		{
			log.Warn("No license is installed. The server runs unlicensed and licensed actions are not allowed.");
		}

		/// <summary>
		/// There is no licence whose user count could be taken, so a login changes nothing here.
		/// </summary>
		public void OnUserLogin(string accountId)
		{
		}

		/// <summary>
		/// Never reached through ModulesHelper, since InstallModules is not allowed; nothing is
		/// recorded for a module without a licence.
		/// </summary>
		public void OnModuleInstall(string moduleName, string servicesDllDirectory)
		{
			log.Warn("Module {0} was not registered with a license: no license is installed.", moduleName);
		}

		/// <summary>
		/// Every LicenseActions value is something a licence sells, so none is allowed.
		/// </summary>
		public bool IsAllowed(LicenseActions action)
		{
			return false;
		}

		/// <summary>
		/// Without a licence there is no licensed period: the policy counts as expired from the
		/// start (null would mean "never expires").
		/// </summary>
		public DateTime? GetExpirationDate()
		{
			return DateTime.MinValue;
		}

		/// <summary>
		/// No licence, so no customer data to report.
		/// </summary>
		public byte[] GetCIData()
		{
			return new byte[0];
		}

		/// <summary>
		/// An unlicensed installation is no production environment.
		/// </summary>
		public ProductFamily GetProductFamily()
		{
			return ProductFamily.NonProduction;
		}

		/// <summary>
		/// No licence is held, so there is nothing to give back.
		/// </summary>
		public void ReleaseLicense()
		{
		}

		public override string ToString()
		{
			return "No License Information Found";
		}
	}
}
