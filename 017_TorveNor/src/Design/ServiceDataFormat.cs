namespace TorveNor.Design
{
    using System.ComponentModel;

    /// <summary>
    /// Defines the expected input or output format for a service.
    /// </summary>
    public enum ServiceDataFormat
    {
        /// <summary>
        /// Handle data as a JSON object
        /// </summary>
        [Description("JSON")]
        JSON,

        /// <summary>
        /// Handle data as an XML object
        /// </summary>
        [Description("XML")]
        XML,

        /// <summary>
        /// Handle input or output data as raw JSON or XML data
        /// </summary>
        [Description("Raw")]
        Raw,

        /// <summary>
        /// Handle input or output data as raw JSON data
        /// </summary>
        [Description("RawJson")]
        RawJson,

        /// <summary>
        /// Handle input or output data as raw XML data
        /// </summary>
        [Description("RawXml")]
        RawXml,

        /// <summary>
        /// Handle data as an Excel Worksheet object
        /// </summary>
        [Description("Excel")]
        Excel,

        /// <summary>
        /// Handle data as an Pdf Worksheet object
        /// </summary>
        [Description("Pdf")]
        Pdf,

        /// <summary>
        /// Handle as data as JSON, XML, Excel, and PDF. This option is only valid for 
        /// <see cref="TorveNor.ServiceLayer.Actions.RESTWithCodeActionData"/>
        /// implementations, and will make the step only be useable with Some APIs (the ones the script can run for)
        /// </summary>
        [Description("All")]
        All,

        /// <summary>
        /// Handle input data as posted form fields
        /// </summary>
        [Description("Form")]
        Form,

        /// <summary>
        /// Handle input data in a format the service reads itself
        /// </summary>
        [Description("Other")]
        Other,

        /// <summary>
        /// Detect the format of the input data from the request
        /// </summary>
        [Description("Auto")]
        Auto,

        /// <summary>
        /// Report output as a list of URLs
        /// </summary>
        [Description("URL List")]
        URLList,

        /// <summary>
        /// Report output as a JSON list of rows
        /// </summary>
        [Description("JSON List")]
        JsonList
    }
}
