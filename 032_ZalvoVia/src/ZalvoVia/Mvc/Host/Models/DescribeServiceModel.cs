namespace ZalvoVia.Mvc.Host.Models
{
	using System;
	using System.Collections.Generic;
    using System.Linq;
    using TorveNor;
    using TorveNor.ServiceLayer.Services.ServiceInformation;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
    using ZalvoVia.Mvc.Host.Helpers;
    using ZalvoVia.Security;

    /// <summary>
    /// Describes a generated service. The service information is loaded at most once for each
    /// instance, by LoadServiceInformation.
    /// </summary>
    public class DescribeServiceModel
    {
        /// <summary>
        /// The is serivce info fetched
        /// </summary>
        private bool isSeriveInfoFetched = false;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the element.
        /// </summary>
        /// <value>
        /// The name of the element.
        /// </value>
        public string ElementName { get; set; }

        /// <summary>
        /// Gets or sets the name of the main method.
        /// </summary>
        /// <value>
        /// The name of the main method.
        /// </value>
        public string MainMethodName { get; set; }

        /// <summary>
        /// The service name
        /// </summary>
        private string serviceName;

        /// <summary>
        /// Gets URL of the WSDL.
        /// </summary>
        /// <value>
        /// The wsdl URL.
        /// </value>
        public string WsdlUrl { get { return this.Info != null ? this.Info.WsdlUrl : null; } }

        /// <summary>
        /// Gets or sets the info.
        /// </summary>
        /// <value>
        /// The info.
        /// </value>
        public ServiceInformation Info { get; set; }

        /// <summary>
        /// Gets or sets the endpoints.
        /// </summary>
        /// <value>
        /// The endpoints.
        /// </value>
        public string[] Endpoints { get; set; }

        /// <summary>
        /// 	Initializes a new instance of the <see cref="DescribeServiceModel" /> class.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        public DescribeServiceModel(string serviceName)
        {
            this.serviceName = serviceName;
        }

        /// <summary>
        /// Gets or sets the type of the display.
        /// </summary>
        /// <value>
        /// The type of the display.
        /// </value>
        public DisplayType DisplayType { get; set; }

        /// <summary>
        /// 	Initializes a new instance of the <see cref="DescribeServiceModel" /> class.
        /// </summary>
        /// <param name="describeRuleOrFlowModel">The describe rule or flow model.</param>
        public DescribeServiceModel(DescribeRuleORFlowModel describeRuleOrFlowModel) : this(describeRuleOrFlowModel.GeneratedServiceName)
        {
            // These values are copied from the rule or flow model; Info and the endpoints are set
            // only when LoadServiceInformation runs.
            this.DisplayType = describeRuleOrFlowModel.DisplayType;
            this.ElementName = describeRuleOrFlowModel.ElementName;
            this.MainMethodName = describeRuleOrFlowModel.GeneratedServiceMethodName;
            this.ParametersDescription = describeRuleOrFlowModel.ParameterDisplay;
            this.ParametersAndTypes = describeRuleOrFlowModel.ParametersAndTypes;

            if (this.ParametersAndTypes != null && this.ParametersAndTypes.Count > 0)
            {
                // The leading ", " lets the list follow an earlier argument directly. For example,
                // keys a and b give ", a, b".
                this.Parameters = ", " + string.Join(", ", this.ParametersAndTypes.Keys);
            }
        }

        /// <summary>
        /// Gets the default end point.
        /// </summary>
        /// <value>
        /// The default end point.
        /// </value>
        public string DefaultEndPoint
        {
            get
            {
                // With no endpoints, this returns an empty string rather than null.
                return this.Endpoints != null && this.Endpoints.Any() ? this.Endpoints.FirstOrDefault() : string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>
        /// The parameters.
        /// </value>
        public string Parameters { get; set; }

        /// <summary>
        /// Gets or sets the parameters and types.
        /// </summary>
        /// <value>
        /// The parameters and types.
        /// </value>
        public Dictionary<string, string> ParametersAndTypes { get; set; }

        /// <summary>
        /// Gets or sets the parameters description.
        /// </summary>
        /// <value>
        /// The parameters description.
        /// </value>
        public string ParametersDescription { get; set; }

        /// <summary>
        /// Loads the service information.
        /// </summary>
        public void LoadServiceInformation()
        {
            // The flag is set even when Info is null, so a failed lookup is not tried again.
            if (this.isSeriveInfoFetched)
                return;

            this.Info = ServiceHolder.ServiceInformationService.GetServiceInformation(ContextHolder.GetCurrentUserContext(), serviceName);

            if (this.Info != null)
                this.Name = this.Info.Name;

            // Endpoints are filled only for WCF display and stay null otherwise.
            if (this.DisplayType == ZalvoVia.Mvc.Host.Models.DisplayType.WCF)
            {
                this.SetEndpoints();
            }

            this.isSeriveInfoFetched = true;
        }

        /// <summary>
        /// Sets the endpoints.
        /// </summary>
        private void SetEndpoints()
        {
            string[] endpoints = new string[0];

            if (this.Info != null)
            {
                var serv = ServiceHolder.ExternalServiceReferenceService;
                var endPoints = serv.GetAllEndpointsForWsdlUrl(ContextHolder.GetCurrentUserContext(), this.Info.WsdlUrl);

                // When the lookup returns no endpoints, the array stays empty; it is not replaced
                // by the default name.
                if (!endPoints.IsEmpty()) endpoints = endPoints.Select(ed => ed.Name).ToArray();
            }
            else
                endpoints = new string[] { string.Format("BasicHttpBinding_I{0}", serviceName) };

            this.Endpoints = endpoints;
        }

        /// <summary>
        /// Gets the relevant methods for element.
        /// </summary>
        public ServiceMethodInformation[] GetRelevantMethodsForElement()
        {
            List<ServiceMethodInformation> list = new List<ServiceMethodInformation>();

            // This needs Info, so LoadServiceInformation must have set it first, or this throws
            // NullReferenceException.
            foreach (var method in this.Info.MethodsInformation)
            {
                // Spaces are removed before matching. For example, element "My Rule" matches
                // methods whose names contain "MyRule".
                string element = this.ElementName.Replace(" ", ""); // why? I don't know e.g.:- Accounts1 Element generates AccountsOperation -> will not match!
                // The || binds more loosely than the &&, so any method whose name contains
                // "UserContext" is included, even the main method. A null method name throws in
                // that check.
                if ((!string.IsNullOrEmpty(method.Name) && method.Name.Contains(element)) && method.Name != this.MainMethodName 
                    || method.Name.Contains("UserContext"))
                {
                    list.Add(method);
                }
            }

            return list.ToArray();
        }
    }
}
