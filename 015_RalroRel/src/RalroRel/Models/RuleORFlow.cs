using System.Collections.Generic;
using TorveNor.Design;
using ZalvoVia.Mvc.Host.Models;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ServiceInformation;
using RalroRel.Helpers;
using System.Linq;

namespace RalroRel.Models
{

    /// <summary>
    /// Model for rule or flow run service
    /// </summary>
    public class DescribeRuleORFlowModel
    {
        /// <summary>
        /// Name of the flow or rule
        /// </summary>
        public string ElementName { get; set; }
        /// <summary>
        /// Element type
        /// </summary>
        public ElementType ElementType { get; set; }
        /// <summary>
        /// Display type
        /// </summary>
        public DisplayType DisplayType { get; set; }
        /// <summary>
        /// Service data format
        /// </summary>
        public ServiceDataFormat ServiceDataFormat { get; set; }
        /// <summary>
        /// Refer by name or id
        /// </summary>
        public ReferBy ReferBy { get; set; }
        /// <summary>
        /// Whether to override service Url
        /// </summary>
        public bool OverrideServiceUrl { get; set; }
        /// <summary>
        /// Get url
        /// </summary>
        public string GetUrl { get; set; }
        /// <summary>
        /// Whether to allow get
        /// </summary>
        public bool AllowGet { get; set; }
        /// <summary>
        /// Post url
        /// </summary>
        public string PostUrl { get; set; }
        /// <summary>
        /// Whether to allow post
        /// </summary>
        public bool AllowPost { get; set; }
        /// <summary>
        /// Get url for get service
        /// </summary>
        public string GetServiceUrl { get; set; }
        /// <summary>
        /// Get url for post service
        /// </summary>
        public string PostServiceUrl { get; set; }
        /// <summary>
        /// Get service url with parameter
        /// </summary>
        public string GetServiceUrlWithParam { get; set; }
        /// <summary>
        /// Whether it is complex element
        /// </summary>
        public bool IsComplex { get; set; }
        /// <summary>
        /// Parameter to be displayed
        /// </summary>
        public string ParameterDisplay { get; set; }
        /// <summary>
        /// Parameters and their type
        /// </summary>
        public Dictionary<string, string> ParametersAndTypes { get; set; }
        /// <summary>
        /// Optional parameters
        /// </summary>
        public string[] OptionalParameters { get; set; }
        /// <summary>
        /// Sample input string
        /// </summary>
        public string InputString { get; set; }
        /// <summary>
        /// Sample xml input string
        /// </summary>
        public string XmlInputString { get; set; }
        /// <summary>
        /// Sample json input string
        /// </summary>
        public string JsonInputString { get; set; }
        /// <summary>
        /// Error message to show
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Output description
        /// </summary>
        public ElementOutputTypeDescription[] OutputTypeDescriptions { get; set; }
        /// <summary>
        /// Output structure
        /// </summary>
        public IntegrationSchemaStructure IntegrationSchemaStructures { get; set; }
        /// <summary>
        /// Whether post to flow action
        /// </summary>
        public bool IsPostToFlowBehavior { get; set; }
        /// <summary>
        /// Whether to allow Rest API call
        /// </summary>
        public bool AllowRestAPICall { get; set; }
        /// <summary>
        /// Whether to allow service call
        /// </summary>
        public bool AllowServiceCall { get; set; }
        /// <summary>
        /// Report run service url
        /// </summary>
        public string ReportRunServiceURL { get; set; }
        /// <summary>
        /// Generated service name
        /// </summary>
        public string GeneratedServiceName { get; set; }
        /// <summary>
        /// Generated service method name
        /// </summary>
        public string GeneratedServiceMethodName { get; set; }
        /// <summary>
        /// User Id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// Password
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Session id
        /// </summary>
        public string SessionId { get; set; }
        /// <summary>
        /// Authentication Id
        /// </summary>
        public string AuthId { get; set; }
        /// <summary>
        /// Credential
        /// </summary>
        public Credential Credential { get; set; }
    }

    /// <summary>
    /// Web service model
    /// </summary>
    public class DescribeServiceModel
    {
        /// <summary>
        /// Set only by the string constructor and the element-model constructor, and used to look
        /// up service information and to build the fallback endpoint name.
        /// </summary>
        private string serviceName;
        /// <summary>
        /// The context holder and the information service are set only by the two-argument
        /// constructor. LoadServiceInformation needs both of them.
        /// </summary>
        private readonly ContextHolder contextHolder;
        private readonly ServiceInformationService serviceInformationService;
        /// <summary>
        /// Guards LoadServiceInformation so the service lookup runs at most once per instance, even
        /// when that lookup returned null.
        /// </summary>
        private bool isSeriveInfoFetched;

        /// <summary>
        /// The name of the service
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Name of the element
        /// </summary>
        public string ElementName { get; set; }
        /// <summary>
        /// Method name for the main method of the service
        /// </summary>
        public string MainMethodName { get; set; }
        /// <summary>
        /// Gets the wsdl url
        /// </summary>
        public string WsdlUrl
        {
            get
            {
                // Returns null rather than throwing while the service information is not loaded or
                // was not found.
                return this.Info?.WsdlUrl;
            }
        }
        /// <summary>
        /// The service information
        /// </summary>
        public ServiceInformation Info { get; set; }
        /// <summary>
        /// The different endpoints for the service
        /// </summary>
        public string[] Endpoints { get; set; }
        /// <summary>
        /// The display type
        /// </summary>
        public DisplayType DisplayType { get; set; }

        /// <summary>
        /// The first endpoint
        /// </summary>
        public string DefaultEndPoint
        {
            get
            {
                // A null or empty endpoint list yields an empty string, never null.
                if (this.Endpoints == null || !this.Endpoints.Any())
                    return string.Empty;

                return this.Endpoints.FirstOrDefault();
            }
        }
        /// <summary>
        /// List of parameters
        /// </summary>
        public string Parameters { get; set; }
        /// <summary>
        /// Parameters and their type
        /// </summary>
        public Dictionary<string, string> ParametersAndTypes { get; set; }
        /// <summary>
        /// Description of the parameters
        /// </summary>
        public string ParametersDescription { get; set; }

        /// <summary>
        /// Constructor that takes the name of the service
        /// </summary>
        /// <param name="serviceName"></param>
        public DescribeServiceModel(string serviceName)
        {
            this.serviceName = serviceName;
        }

        /// <summary>
        /// Constructor that takes the context holder and the service info service
        /// </summary>
        /// <param name="contextHolder"></param>
        /// <param name="serviceInformationService"></param>
        public DescribeServiceModel(ContextHolder contextHolder, ServiceInformationService serviceInformationService)
        {
            this.contextHolder = contextHolder;
            this.serviceInformationService = serviceInformationService;
        }

        /// <summary>
        /// A constructor that takes the DescribeRuleOrFlowModel
        /// </summary>
        /// <param name="describeRuleOrFlowModel"></param>
        public DescribeServiceModel(DescribeRuleORFlowModel describeRuleOrFlowModel) : this(describeRuleOrFlowModel.GeneratedServiceName)
        {
            this.DisplayType = describeRuleOrFlowModel.DisplayType;
            this.ElementName = describeRuleOrFlowModel.ElementName;
            this.MainMethodName = describeRuleOrFlowModel.GeneratedServiceMethodName;
            this.ParametersDescription = describeRuleOrFlowModel.ParameterDisplay;
            //set parameters for extended model
            this.ParametersAndTypes = describeRuleOrFlowModel.ParametersAndTypes;
            // Parameters stays null when there are no parameters. Otherwise it begins with a
            // separator so it can be appended after a leading argument, for example keys "a" and
            // "b" give ", a, b".
            if (this.ParametersAndTypes != null && this.ParametersAndTypes.Count > 0)
            {
                this.Parameters = ", " + string.Join(", ", this.ParametersAndTypes.Keys);
            }
        }

        /// <summary>
        /// Loads the service information
        /// </summary>
        public void LoadServiceInformation()
        {
            // A second call returns at once, even if the first call found no information.
            if (this.isSeriveInfoFetched)
                return;
            
            this.Info = this.serviceInformationService.GetServiceInformation(contextHolder.GetCurrentUserContext(), this.serviceName);
            
            if (this.Info != null)
            {
                this.Name = this.Info.Name;
            }

            // Endpoints are set only for the WCF display type. For other display types they stay
            // as they were.
            if (this.DisplayType == DisplayType.WCF)
            {
                SetEndpoints();
            }

            this.isSeriveInfoFetched = true;
        }

        private void SetEndpoints()
        {
            // When service information was found, the endpoint list ends up empty.
            string[] endpoints = new string[0];

            if (this.Info == null)
            {
                // With no service information, a single binding name is derived from the service
                // name, for example "Orders" gives "BasicHttpBinding_IOrders".
                endpoints = new[] { $"BasicHttpBinding_I{this.serviceName}" };
            }

            this.Endpoints = endpoints;
        }

        /// <summary>
        /// Gets the methods relevant to this element
        /// </summary>
        /// <returns></returns>
        public ServiceMethodInformation[] GetRelevantMethodsForElement()
        {
            List<ServiceMethodInformation> info = new List<ServiceMethodInformation>();

            // Requires Info to be loaded first.
            foreach (ServiceMethodInformation current in this.Info.MethodsInformation)
            {
                // Element names are matched with their spaces removed, because method names
                // contain none. For example, "Approve Order" is matched as "ApproveOrder".
                string elementNameNoSpaces = this.ElementName.Replace(" ", "");
                // This keeps methods whose names contain the element name, other than the main
                // method, plus any method whose name contains "UserContext".
                if ((!string.IsNullOrEmpty(current.Name) && current.Name.Contains(elementNameNoSpaces) && current.Name != MainMethodName) 
                    || current.Name.Contains("UserContext"))
                {
                    info.Add(current);
                }
            }

            return info.ToArray();
        }
    }
}
