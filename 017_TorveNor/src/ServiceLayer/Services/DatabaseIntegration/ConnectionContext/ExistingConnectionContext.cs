/*
 * Lets a user pick a stored database connection by name and test it. The connection names come
 * from the DatabaseData entity cache. ConnectionName's editor names the Connections property as
 * the source of its choices. GetDatabaseData resolves the chosen name back to a cached
 * DatabaseData, and both TestConnection and ConnectionString go through that lookup.
 * TestConnection runs with a temporary system user context, which it unregisters on every exit
 * path.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.ConnectionContext
{
    [ValidationRules]
    public class ExistingConnectionContext : IDatabaseDataContext, INotifyPropertyChanged
    {
        [PropertyHidden(true)]
        public string[] Connections
        {
            // Recomputed on every read from the cache, taking only entries whose entity is not
            // null.
            get { return EntityCache<DatabaseData>.GetCache().AllEntities.Where(c => c.GetEntity() != null).Select(c => c.GetEntity().EntityName).ToArray(); }
        }

        /// <summary>
        /// Preselected name until the user picks another.
        /// </summary>
        private string connName = "LOCAL CONNECTION";

        [SelectStringEditor("Connections", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(new string[] { "Connection" }, "Existing Connection", 0)]
        [RequiredProperty("Connection is required")]
        public string ConnectionName 
        {
            get
            {
                return connName;
            }
            set
            {
                // Setting the same name again raises no PropertyChanged.
                if (connName == value)
                    return;

                connName = value;
                this.OnPropertyChanged(nameof(ConnectionName));
            }
        }

        public DatabaseData GetDatabaseData()
        {
            if (!string.IsNullOrEmpty(this.ConnectionName))
            {
                // Returns null for an empty name or no match. Only entries for which
                // GetEntity<Folder>() is non-null can match. If names repeat, the first match
                // wins.
                var data = EntityCache<DatabaseData>.GetCache().AllEntities.FirstOrDefault(dd => dd.GetEntity<TorveNor.ServiceLayer.Services.Folder.Folder>() != null && dd.GetEntity().EntityName == ConnectionName);
                if (data == null)
                    return null;

                // Stamps the selected name onto the returned object before handing it back.
                data.ConnectionName = ConnectionName;
                return data;
            }
            return null;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string TestConnection()
        {
            var systemUserContext = new SystemUserContext();
            // Registered so UserContextHolder.GetCurrent() below yields this context for the
            // service calls.
            UserContextHolder.Register(systemUserContext);

            var connection = this.GetDatabaseData();
            if (connection == null || string.IsNullOrEmpty(connection.ConnectionString))
            {
                // This early return sits outside the try/finally, so it has to unregister the
                // context itself.
                UserContextHolder.UnRegister(systemUserContext, true);
                return "Connection String is empty";
            }

            string testStatus = string.Empty;
            try
            {
                string requestId = DatabaseDataService.Instance.StartTestConnection(UserContextHolder.GetCurrent(), connection.DBType, connection.ConnectionString, connection.AgentId, connection.UseCurrentDatabase);

                // Blocks for up to 90 seconds (1.5 minutes). Only a Failed status produces text:
                // the request's error. Any other status returns an empty string.
                RequestStatus reqStatus = DatabaseDataService.Instance.GetRequestStatusWithTimeout(UserContextHolder.GetCurrent(), requestId, TimeSpan.FromMinutes(1.5));
                testStatus = reqStatus == RequestStatus.Failed ?
                                DatabaseDataService.Instance.GetRequestError(UserContextHolder.GetCurrent(), requestId) : string.Empty;
            }
            finally
            {
                UserContextHolder.UnRegister(systemUserContext, true);
            }
            return testStatus;
        }

        [PropertyHidden]
        public string ConnectionString
        {
            get
            {
                // Resolved afresh on each read, so it follows the current ConnectionName.
                return GetDatabaseData().ConnectionString;
            }
        }
    }
}
