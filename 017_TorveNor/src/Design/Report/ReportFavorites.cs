/*
 * Maps a stored record that links an account id to a report registration id; KeyFieldConverter
 * converts both ids and each has its own named index.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Report
{
	[ORMEntity()]
	public class ReportFavorites : BaseORMEntity
	{
		[ORMPrimaryKeyField()]
		public string ReportFavoritesId { get; set; }
		[ORMField("account_id", typeof(KeyFieldConverter))]
		[ORMFieldIndex("account_id_IND", false)]
		public string AccountId { get; set; }
		[ORMFieldIndex("report_id_IND", false)]
		[ORMField("report_registration_id", typeof(KeyFieldConverter))]
		public string ReportRegistrationId { get; set; }
	}
}
