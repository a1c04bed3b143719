/*
 * Runs at initialization and deletes the registrations of the obsolete NumberBetweenRule step when
 * the install is being upgraded from an earlier 5.0 or 5.1 build. The source version comes from
 * ZenriVia.UPGRADE_FROM_VERSION and is checked against the two cut-off versions held in the
 * fields. Matching ElementRegistration rows are removed by class name through the ORM. Any
 * exception is logged at info level and not rethrown.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	/// <summary>
	/// utility for upgrades
	/// </summary>
	public class UpgradeBetweenStep : IInitializable
	{
		private readonly Version VERSION_5_1 = new Version("5.1.0.61600");
		private readonly Version VERSION_5_0 = new Version("5.0.4.60032");
		public void Initialize()
		{

			try
			{
				bool isUpdradingFrom5_0 = ZenriVia.UPGRADE_FROM_VERSION.ToString().StartsWith("5.0") && ZenriVia.UPGRADE_FROM_VERSION < VERSION_5_0;
				bool isUpdradingFrom5_1 = ZenriVia.UPGRADE_FROM_VERSION.ToString().StartsWith("5.1") && ZenriVia.UPGRADE_FROM_VERSION < VERSION_5_1;
				if ( isUpdradingFrom5_0 || isUpdradingFrom5_1 )
				{
					ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
					// The match is on the type's full name in class_name, so only rows for this
					// exact class are deleted.
					orm.Delete(new FieldWhereCondition("class_name", QueryMatchType.Equals, typeof(NumberBetweenRule).FullName));
				}
			}
			catch (Exception ex)
			{
				// A failure here does not stop initialization; it is only logged.
				LOG.Info(ex, "Could not unregister deprecated " + typeof(NumberBetweenRule).Name + " rule step.");
			}
		}
		
		#region LOG
		private static Log LOG = new Log("Database");
		#endregion
	}
}
