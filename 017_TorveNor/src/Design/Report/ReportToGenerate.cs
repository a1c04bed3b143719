using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// A ReportToGenerate is a persisted collection of reports across the deployment that should have their web service generated on project/application startup.
    /// </summary>
    [ORMEntity]
    public class ReportToGenerate : BaseORMEntity
    {
        /// <summary>
        /// The registration id is the primary key, so there is one row per report.
        /// </summary>
        [ORMPrimaryKeyField]
        private string registrationId = null;

        public string RegistrationId
        {
            get
            {
                return registrationId;
            }
            set
            {
                registrationId = value;
            }
        }

        [ORMField]
        public bool GenerateServiceApi { get; set; }

        [ORMField]
        public bool GenerateStep { get; set; }

        [ORMField]
        public string ResultTypeName { get; set; }

        [ORMField]
        public string ReportName { get; set; }

        [ORMField]
        public string GenerateServiceApiName { get; set; }
    }
}
