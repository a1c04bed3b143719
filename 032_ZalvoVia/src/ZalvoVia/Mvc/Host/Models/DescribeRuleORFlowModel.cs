namespace ZalvoVia.Mvc.Host.Models
{
	using System.Collections.Generic;
    using TorveNor;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;

    /// <summary>
    /// Data used to describe how an element is called as a service, by GET or POST URLs, with its
    /// parameters, input samples, and output types.
    /// </summary>
    public class DescribeRuleORFlowModel
    {
        /// <summary>
        /// Gets or sets the name of the element.
        /// </summary>
        /// <value>
        /// The name of the element.
        /// </value>
        public string ElementName { get; set; }

        /// <summary>
        /// Gets or sets the type of the element.
        /// </summary>
        /// <value>
        /// The type of the element.
        /// </value>
        public ElementType ElementType { get; set; }

        /// <summary>
        /// Gets or sets the type of the display.
        /// </summary>
        /// <value>
        /// The type of the display.
        /// </value>
        public DisplayType DisplayType { get; set; }

        /// <summary>
        /// Gets or sets the selected rest data.
        /// </summary>
        /// <value>
        /// The selected rest data.
        /// </value>
        public RestDataOption SelectedRestData { get; set; }

        /// <summary>
        /// Gets or sets the get URL.
        /// </summary>
        /// <value>
        /// The get URL.
        /// </value>
        public string GetUrl { get; set; }

        /// <summary>
        /// Gets or sets the authentication URL.
        /// </summary>
        /// <value>
        /// The authentication URL.
        /// </value>
        public string AuthUrl { get; set; }

        /// <summary>
        /// Gets or sets the post URL.
        /// </summary>
        /// <value>
        /// The post URL.
        /// </value>
        public string PostUrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is complex.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is complex; otherwise, <c>false</c>.
        /// </value>
        public bool IsComplex { get; set; }

        /// <summary>
        /// Gets or sets the parameter display.
        /// </summary>
        /// <value>
        /// The parameter display.
        /// </value>
        public string ParameterDisplay { get; set; }

        /// <summary>
        /// Gets or sets the parameters and types.
        /// </summary>
        /// <value>
        /// The parameters and types.
        /// </value>
        public Dictionary<string, string> ParametersAndTypes { get; set; }

        /// <summary>
        /// Gets or sets the optional parameters.
        /// </summary>
        /// <value>
        /// The optional parameters.
        /// </value>
        public string[] OptionalParameters { get; set; }

        /// <summary>
        /// Gets or sets the input string.
        /// </summary>
        /// <value>
        /// The input string.
        /// </value>
        public string InputString { get; set; }

        /// <summary>
        /// Gets or sets the XML input string.
        /// </summary>
        /// <value>
        /// The XML input string.
        /// </value>
        public string XmlInputString { get; set; }

        /// <summary>
        /// Gets or sets the json input string.
        /// </summary>
        /// <value>
        /// The json input string.
        /// </value>
        public string JsonInputString { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the output type descriptions.
        /// </summary>
        /// <value>
        /// The output type descriptions.
        /// </value>
        public ElementOutputTypeDescription[] OutputTypeDescriptions { get; set; }

        /// <summary>
        /// Gets or sets the integration schema structures.
        /// </summary>
        /// <value>
        /// The integration schema structures.
        /// </value>
        public IntegrationSchemaStructure IntegrationSchemaStructures { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow rest API call].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow rest API call]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowRestAPICall { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow service call].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow service call]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowServiceCall { get; set; }

        /// <summary>
        /// Gets or sets the report run service URL.
        /// </summary>
        /// <value>
        /// The report run service URL.
        /// </value>
        public string ReportRunServiceURL { get; set; }

        /// <summary>
        /// Gets or sets the name of the generated service.
        /// </summary>
        /// <value>
        /// The name of the generated service.
        /// </value>
        public string GeneratedServiceName { get; set; }

        /// <summary>
        /// Gets or sets the name of the generated service method.
        /// </summary>
        /// <value>
        /// The name of the generated service method.
        /// </value>
        public string GeneratedServiceMethodName { get; set; }

		/// <summary>
		/// Gets or sets the user id.
		/// </summary>
		/// <value>
		/// The user id.
		/// </value>
		public string UserId { get; set; }

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>
		/// The password.
		/// </value>
		public string Password { get; set; }

		/// <summary>
		/// Gets or sets the session id.
		/// </summary>
		/// <value>
		/// The session id.
		/// </value>
		public string SessionId { get; set; }

		/// <summary>
		/// Gets or sets the authentication id.
		/// </summary>
		/// <value>
		/// The authentication id.
		/// </value>
		public string AuthId { get; set; }

		/// <summary>
		/// Gets or sets the credential.
		/// </summary>
		/// <value>
		/// The credential.
		/// </value>
		public Credential Credential { get; set; }
    }
}
