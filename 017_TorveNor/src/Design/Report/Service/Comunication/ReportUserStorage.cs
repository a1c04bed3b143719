using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using ElementRegistration = TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration;

namespace TorveNor.Design.Report.Service.Comunication
{
	/// <summary>
	/// Rows are never cached by the ORM, so each read reflects the stored definition and access
	/// time.
	/// </summary>
	[ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
	internal class ReportUserStorage : BaseORMEntity
	{
		[ORMPrimaryKeyField]
		private string id;

		[ORMField] private string accountId;
		[ORMField] private string reportId;
		[ORMField] private byte[] reportData;
		/// <summary>
		/// Both timestamps default to the moment the entity object is built, so a new row gets them
		/// without being set explicitly.
		/// </summary>
		[ORMField] private DateTime createdOn = DateUtilities.Now();
		[ORMField] private string createdBy;

		/// <summary>
		/// This field will be used to search through the user reports and find pre-existing reports instead of calling Elements.Find
		/// in order to avoid search overload (task 53403)
		/// </summary>
		[ORMField] private string reportName;

		[ORMField] private DateTime lastAccess = DateUtilities.Now();

		/// <summary>
		/// Deserialised definition kept in memory; not an ORM field, so it is never persisted
		/// directly.
		/// </summary>
		private ReportDefinition def;

		#region Public Properties

		public string Id { 
			get => id; 
			set => id = value;
		}

		public string ReportId { 
			get => reportId; 
			set => reportId = value;
		}

        public string AccountId
        {
            get => accountId;
            set => accountId = value;
        }

        /// <summary>
        /// The first read deserialises the stored bytes and caches the result, so later reads
        /// return the same instance and changes to it affect this entity.
        /// </summary>
        public ReportDefinition ReportData {
			get
			{
				if (def != null)
				{
					return def;
				}

				// Empty or null stored bytes leave the definition null, and the getter then
				// returns null.
				if(!ArrayUtilities.IsEmpty(reportData))
				    def = WritableHelper.Read<ReportDefinition>(reportData);

				// A stored name on the definition wins; the entity's report name is only used to
				// fill a missing one.
				if (def != null && def.ReportName == null)
				{
					def.ReportName = this.ReportName;
				}
				
				return this.def;
			}
			set
			{
				// Setting the definition serialises it at once, so later changes to the same
				// object are not in the bytes until it is set again.
				def = value;
				reportData = WritableHelper.Write(def);
			}
		}
		
		/// <summary>
		/// This property is added to address bug 37293. In the given task, the report definition is stored in the database and in order to avoid any
		/// changes to the stored object, we need to create a new copy of the report definition every time that we wish to rely on the columns.
		/// </summary>
		public ReportDefinition ReportDataClone
		{
			// Deserialises the bytes on every call, so each caller gets its own copy and the
			// cached definition is left untouched.
			get
			{
				ReportDefinition clonedReportDef = null;
				if (!ArrayUtilities.IsEmpty(reportData))
					clonedReportDef = WritableHelper.Read<ReportDefinition>(reportData);
				// Unlike ReportData, the entity's report name always overwrites the copy's name
				// whenever it is not null.
				if (clonedReportDef != null && this.ReportName != null)
				{
					clonedReportDef.ReportName = this.ReportName;
				}
				return clonedReportDef;
			}
		}

		public DateTime CreatedOn
		{
			get => createdOn;
			set => createdOn = value;
		}

		public string CreatedBy
		{
			get => createdBy;
			set => createdBy = value;
		}

		public DateTime LastAccess
		{
			get => lastAccess;
			set => lastAccess = value;
		}

        public string ReportName {
        	get => reportName;
        	set => reportName = value;
        }

        #endregion Public Properties

        #region ORM pipeline methods

        public override void AfterRead()
        {
	        base.AfterRead();
	        // Rows saved without a report name take it from the configuration registration of
	        // ReportId; if none is found the name stays null.
	        if (this.reportName == null)
	        {
		        var registration = DaltaBex.ConfigSerivce.GetByID(UserContextHolder.GetCurrent(), ReportId);

				if (registration != null)
					this.reportName = registration.Name;
	        }
        }

        #endregion ORM pipeline methods
    }
}
