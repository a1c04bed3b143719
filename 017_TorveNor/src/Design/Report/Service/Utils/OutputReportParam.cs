/*
 * Carries the four values a report output request needs: the user context, the report id, and the
 * optional report context and current folder ids. ReportOutputHelper reads them to build a report
 * URL, and it writes them into, or rebuilds them from, an encrypted key. Instances never change
 * after construction, since every field is set only here and exposed through getters.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Report.Service.Utils
{
    /// <summary>
    /// Représente les paramètre d'execution du service
    /// </summary>
    public class OutputReportParam
    {
        private AbstractUserContext user;
        private string reportId;
        private string reportContextId;
        private string currentFolderId;

        /// <summary>
        /// Initialise une nouvelle istance de la class <see cref="OutputReportParam"/>
        /// </summary>
        /// <param name="user">Représente le context de l'utilisateur</param>
        /// <param name="reportId">Représente l'identifiant du rapport</param>
        /// <param name="reportContextId">Représente l'identifiant du context du rapport</param>
        /// <param name="currentFolderId">Réprésente l'identifiant du dossier courant</param>
        public OutputReportParam(AbstractUserContext user, string reportId, string reportContextId, string currentFolderId)
        {
            // Only user and reportId are required; the two other ids may be null, and
            // ReportOutputHelper then leaves them out of the URL query.
            if (user == null)
            {
                throw new System.ArgumentNullException(nameof(user));
            }
            if (reportId == null)
            {
                throw new System.ArgumentNullException(nameof(reportId));
            }

            this.user = user;
            this.reportId = reportId;
            // A null id here is written as an empty field by the key methods, so a parameter set
            // rebuilt from a key holds an empty string instead of null.
            this.reportContextId = reportContextId;
            this.currentFolderId = currentFolderId;
        }

        /// <summary>
        /// Obtient le context de l'utilisateur
        /// </summary>
        public AbstractUserContext User
        {
            get { return this.user; }
        }

        /// <summary>
        /// Obtient l'identifiant du rapport
        /// </summary>
        public string ReportId
        {
            get { return this.reportId; }
        }

        /// <summary>
        /// Obtient l'identifiant du context du rapport
        /// </summary>
        public string ReportContextId
        {
            get { return this.reportContextId; }
        }

        /// <summary>
        /// Optient l'identifiant du dossier courant
        /// </summary>
        public string CurrentFolderId
        {
            get { return this.currentFolderId; }
        }
    }
}
