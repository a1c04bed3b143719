using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    /// <summary>
    /// Stores, looks up and regenerates the external web service references; the generated client
    /// assemblies are kept by install path in ExternalServiceReferencesCache.
    /// </summary>
    public class ExternalServiceReferenceService
    {
        private static ExternalServiceReferenceService instance;
        private static readonly object instanceLock = new object();

        /// <summary>
        /// Loaded client assemblies by the path they were installed to.
        /// </summary>
        public static readonly ConcurrentDictionary<string, Assembly> ExternalServiceReferencesCache = new ConcurrentDictionary<string, Assembly>();

        private readonly Log log = new Log(typeof(ExternalServiceReferenceService));

        public static ExternalServiceReferenceService Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (instanceLock)
                    {
                        if (instance == null)
                            instance = new ExternalServiceReferenceService();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Regenerates the client of the edited reference and stores it.
        /// </summary>
        public void EditExternalWebServiceReference(AbstractUserContext userContext, ExternalWebServiceReference service)
        {
            if (service == null)
                throw new ArgumentNullException("service");

            service.ReGenerate();
            service.Store();
        }

        private ExternalWebServiceReference[] GetWebServiceReferences(AbstractUserContext userContext)
        {
            return new ORM<ExternalWebServiceReference>().Fetch();
        }

        /// <summary>
        /// The reference with exactly this name; null when there is none.
        /// </summary>
        public ExternalWebServiceReference GetWebServiceReferenceByName(AbstractUserContext userContext, string name)
        {
            return new ORM<ExternalWebServiceReference>().Fetch(new WhereCondition[] {
                new FieldWhereCondition("entity_name", QueryMatchType.Equals, name)
            }).FirstOrDefault();
        }

        public string[] GetWebServiceReferencesNames(AbstractUserContext userContext)
        {
            return this.GetWebServiceReferences(userContext).Select(r => r.EntityName).ToArray();
        }

        /// <summary>
        /// Rebuilds the client and data types of the reference from its WSDL and stores it.
        /// </summary>
        public void RegenerateWebServiceReference(AbstractUserContext userContext, string id)
        {
            ExternalWebServiceReference reference = new ORM<ExternalWebServiceReference>().Fetch(id);
            if (reference == null)
                throw new EntityNotFoundException(string.Format("External web service reference {0} not found", id));

            log.Debug("regenerating web service reference '{0}'", reference.EntityName);
            reference.ReGenerate();
            reference.Store();
        }

        /// <summary>
        /// The methods of the generated client of the reference with this id.
        /// </summary>
        public static ServiceClientDefinition GetWebClientDefinition(string id)
        {
            ExternalWebServiceReference reference = new ORM<ExternalWebServiceReference>().Fetch(id);
            if (reference == null)
                throw new EntityNotFoundException(string.Format("External web service reference {0} not found", id));

            Type clientType = ExternalWebServiceHelper.GetClientType(reference.ClientClassName);
            if (clientType == null)
                throw new LoggedException(string.Format("The webservice client type not found: '{0}'", reference.ClientClassName));

            return ServiceClientDefinition.ParseWebClientType(clientType);
        }

        /// <summary>
        /// The operations of the generated contract of the WCF service reference with this id.
        /// </summary>
        public static ServiceClientDefinition GetClientDefinition(string id)
        {
            ExternalServiceReference reference = new ORM<ExternalServiceReference>().Fetch(id);
            if (reference == null)
                throw new EntityNotFoundException(string.Format("External service reference {0} not found", id));

            Type contractType = ExternalWebServiceHelper.GetClientType(reference.ContractTypeName, reference.GetClientAssemblyPath());
            if (contractType == null)
                throw new LoggedException(string.Format("The service contract type not found: '{0}'", reference.ContractTypeName));

            return ServiceClientDefinition.ParseClientType(contractType, reference.ClassName);
        }
    }
}
