namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    using TorveNor;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.EntityActions;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.CoreSteps;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.ServiceLayer.Services.Notifications;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
    using TorveNor.Utilities.Data;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Web;
    using TorveNor.Data.DataTypes;

    /// <summary>
    /// Represents a method declared in an external RESTful service.
    ///
    /// This is a per-method data model class, with a large number of configurable
    /// properties.
    ///
    /// A user will create RESTMethods through the "RESTful Web Service" folder extension. 
    /// Add (right click, add new item, then choose RESTful Web Service)
    /// </summary>
    /// <example>
    /// If the method has URL variables in {}, they will be TextField inputs
    /// of the flow step, e.g. a URL segment ending in /test/{userInput}
    /// </example>
    [DataContract]
    [ORMEntity]
    [CategoryClassification(0, new[] { MAIN_CATEGORY })]
    [CategoryClassification(10, new[] { ADVANCED_CATEGORY })]
    [CategoryClassification(20, new[] { BASIC_AUTH_CATEGORY })]
    [CategoryClassification(20, new[] { OAUTH_CATEGORY })]
    [CategoryClassification(30, new[] { MUTUAL_AUTH_CATEGORY })]
    [Writable]
    [Exportable]
    public class RESTMethod : AbstractFolderEntity, INotifyPropertyChanged, IRestServiceAuthConfig, IPlatformEntityActionFilter, IValidationSource, IExportable, IWritable
    {
        #region Categories for property grid

        // Attribute arguments must be compile-time constants. The grid groups properties by these
        // strings in the order given by CategoryClassification (0, 10, 20, 20, 30), so Basic
        // Authentication and OAuth share a position.
        private const string MAIN_CATEGORY = "Service Method Definition";
        private const string ADVANCED_CATEGORY = "Service Method Definition [Advanced]";
        private const string BASIC_AUTH_CATEGORY = "Basic Authentication";
        private const string OAUTH_CATEGORY = "OAuth";
        private const string MUTUAL_AUTH_CATEGORY = "SSL Mutual Authentication";

        #endregion

        #region Properties

        [ORMPrimaryKeyField]
        [WritableValue]
        private string restMethodId;

        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string urlSegment;

        [ORMField]
        [WritableValue]
        private TokenEncodingType tokenEncodingType;

        [ORMField]
        [WritableValue]
        private RestInputMethod2 method;

        [ORMField]
        [WritableValue]
        private string customMethod;

        [ORMField]
        [WritableValue]
        private RestContentType2 contentType;

        [ORMField]
        [WritableValue]
        private string customContentType;

        [ORMField]
        [WritableValue]
        private bool serializeToQueryString;

        [ORMField]
        [WritableValue]
        private string queryStringSerializeType;

        [ORMField]
        [WritableValue]
        private RestRequestBodyFormat requestBodyFormat;

        [ORMField]
        [WritableValue]
        private string requestBodyDataTypeName;

        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string requestBody;

        [ORMField]
        [WritableValue]
        private bool overrideSerializationFormat;

        [ORMField]
        [WritableValue]
        private RestSerializationFormat serializationFormat;

        [ORMField]
        [WritableValue]
        private bool inputIsArray;

        [ORMField]
        [WritableValue]
        private RestOutputType2 outputType;

        [ORMField]
        [WritableValue]
        private string resultDataTypeName;

        [ORMField]
        [WritableValue]
        private RestDeserializationFormat resultDeserializationFormat;

        [ORMField]
        [WritableValue]
        private bool resultIsArray;

        [ORMField]
        [WritableValue]
        private string outputFilename;

        [ORMField]
        [WritableValue]
        private bool showAdvanced;

        [ORMField]
        [WritableValue]
        private bool overrideBaseUrl;

        [ORMField]
        [WritableValue]
        private RestMethodBaseUrlOverride baseUrlSource;

        [ORMField]
        [WritableValue]
        private string staticBaseUrl;

        [ORMField]
        [WritableValue]
        private string accept;

        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        [WritableValue]
        private RestHttpHeader[] additionalHeaders;

        [ORMField]
        [WritableValue]
        private bool overrideAuthentication;

        // Three states drive the form-URL-encoded upgrade. Null means the stored record holds no
        // value for the flag, so AfterRead checks the record and stores it if it qualifies. True
        // is set by Read when an incoming stream lacks the value, and BeforeSave then applies the
        // upgrade before writing. False is written by every BeforeSave and stops further checks.
        [ORMField]
        [WritableValue]
        private bool? upgradeForFormUrlEncoded;

        /// <summary>
        /// Unique, auto-generated id for this method
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string RestMethodId
        {
            get { return this.restMethodId; }
            set
            {
                this.restMethodId = value;
                this.OnPropertyChanged("RestMethodId");
            }
        }

        /// <summary>
        /// The name that will be displayed in the studio and the user's flows
        /// </summary>
        [PropertyHidden]
        public override string EntityName
        {
            // Name and EntityName share base.EntityName, but each setter raises only its own name.
            // A change made through one does not notify the other.
            get { return base.EntityName; }
            set
            {
                base.EntityName = value;
                this.OnPropertyChanged("EntityName");
            }
        }

        /// <summary>
        /// UI element so that method's name can appear in the 
        /// property grid under "Details"
        /// </summary>
        [DataMember]
        [PropertyClassification(0, "Name", new[] { MAIN_CATEGORY })]
        [ExcludeInDescription]
        public string Name
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// A description of the method, to help users decide what this method is and when to use it
        /// </summary>
        [DataMember]
        [LongTextPropertyEditor(50)]
        [PropertyClassification(10, "Description", new[] { MAIN_CATEGORY })]
        public override string EntityDescription
        {
            get { return base.EntityDescription; }
            set
            {
                base.EntityDescription = value;
                this.OnPropertyChanged("EntityDescription");
            }
        }

        /// <summary>
        /// The URL of the service that this method is on
        /// </summary>
        [ReadonlyEditor]
        [PropertyClassification(20, "Service Base URL", new[] { MAIN_CATEGORY })]
        [ExcludeInDescription]
        public string ServiceBaseUrl
        {
            get
            {
                // Looked up through the parent folder on every read, so this throws when the
                // method is not in a folder. The setter ignores assignments, leaving the value
                // read-only.
                return this.GetService().RestServiceUrl;
            }
            set
            {
            }
        }

        /// <summary>
        /// The url segment that will be appended to the code-defined RESTSERVICE for this method (by default)
        /// </summary>
        [DataMember]
        [PropertyClassification(30, "URL (Relative to Base)", new[] { MAIN_CATEGORY })]
        public string UrlSegment
        {
            get
            {
                return this.urlSegment;
            }
            set
            {
                this.urlSegment = value;
                this.OnPropertyChanged("UrlSegment");
                // VarsFromUrl is computed from UrlSegment. Its null result hides both the
                // variables row and the TokenEncodingType row, so it must be re-raised here.
                this.OnPropertyChanged("VarsFromUrl");
            }
        }

        /// <summary>
        /// A help note about "curly brackets", {}, so that the user can see how to use variables
        /// </summary>
        [ReadonlyEditor]
        [PropertyClassification(40, "Note", new[] { MAIN_CATEGORY })]
        [ExcludeInDescription]
        public string Note
        {
            // Fixed help text. The setter discards whatever is assigned.
            get { return "Use {} to set URL variables that will be flow step inputs, like {PatientId}.  No spaces allowed."; }
            set { }
        }

        /// <summary>
        /// A list of the variables declared in {} in the property UrlSegment
        /// </summary>
        [DataMember]
        [PropertyClassification(45, "Flow Step Variables from URL", new[] { MAIN_CATEGORY })]
        [ExcludeInDescription]
        [TorveNor.Design.Properties.PropertyHiddenByValue("VarsFromUrl", null, true)]
        [ReadonlyEditor]
        public string VarsFromUrl
        {
            get
            {
                List<string> varNames = RestServiceMethodStep.GetVarNamesFromBraces(this.UrlSegment);
                if (varNames.Count == 0)
                {
                    // Null, not an empty string, is the value the
                    // PropertyHiddenByValue("VarsFromUrl", null, true) attributes compare against.
                    // So with no {} variables, this row and TokenEncodingType are hidden.
                    return null;
                }
                return string.Join(", ", varNames);
            }
            set
            {
                // Readonly, so do nothing
            }
        }

        /// <summary>
        /// How the URL inputs from URL {} variables will be encoded
        /// </summary>
        [DataMember]
        [PropertyClassification(50, "Encoding Type for {} Values Above", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("VarsFromUrl", null, true)]
        public TokenEncodingType TokenEncodingType
        {
            get
            {
                return this.tokenEncodingType;
            }
            set
            {
                this.tokenEncodingType = value;
                this.OnPropertyChanged("TokenEncodingType");
            }
        }

        /// <summary>
        /// The HTTP "verb" used to access the URL
        /// For example, GET, PUT
        /// </summary>
        [DataMember]
        [PropertyClassification(60, "HTTP Method", new[] { MAIN_CATEGORY })]
        public RestInputMethod2 Method
        {
            get { return this.method; }
            set
            {
                this.method = value;
                this.OnPropertyChanged("Method");
                // This affects these properties being shown:
                this.OnPropertyChanged("SerializationFormatIsVisible");
                this.OnPropertyChanged("InputIsArrayIsVisible");
            }
        }

        /// <summary>
        /// If the HTTP method is "Custom", the name of the custom method to use
        /// </summary>
        [DataMember]
        [PropertyClassification(70, "Custom HTTP Method", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("Method", RestInputMethod2.Custom, false)]
        public string CustomMethod
        {
            get { return this.customMethod; }
            set
            {
                this.customMethod = value;
                this.OnPropertyChanged("CustomMethod");
            }
        }

        /// <summary>
        /// The Content-Type header value to include in the request
        /// </summary>
        [DataMember]
        [PropertyClassification(80, "Content Type", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("Method", RestInputMethod2.Get, true)]
        public RestContentType2 ContentType
        {
            get { return this.contentType; }
            set
            {
                this.contentType = value;
                this.OnPropertyChanged("ContentType");
                // This affects these properties being shown:
                this.OnPropertyChanged("SerializationFormatIsVisible");
                this.OnPropertyChanged("InputIsArrayIsVisible");
            }
        }

        /// <summary>
        /// If the request's Content-Type header is set to Custom, 
        /// this is the Content-Type header value to use in the request
        /// </summary>
        [DataMember]
        [PropertyClassification(90, "Custom Content Type", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("ContentType", RestContentType2.Custom, false)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("Method", RestInputMethod2.Get, true)]
        public string CustomContentType
        {
            get { return this.customContentType; }
            set
            {
                this.customContentType = value;
                this.OnPropertyChanged("CustomContentType");
            }
        }

        /// <summary>
        /// If true and the method is a GET, an object of the chosen type is serialized to the query-string.
        /// </summary>
        [DataMember]
        [PropertyClassification(93, "Add Serialized Object to Query String", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("Method", RestInputMethod2.Get, false)]
        public bool SerializeToQueryString
        {
            get { return this.serializeToQueryString; }
            set
            {
                this.serializeToQueryString = value;
                this.OnPropertyChanged("SerializeToQueryString");
            }
        }

        /// <summary>
        /// The type to serialize to the query-string if the method is a GET.
        /// </summary>
        [DataMember]
        [TypePickerEditor]
        [PropertyClassification(95, "Query String Data Type", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("Method", RestInputMethod2.Get, false)]
        [BooleanPropertyHidden("SerializeToQueryString", false)]
        public string QueryStringSerializeType
        {
            get { return this.queryStringSerializeType; }
            set
            {
                this.queryStringSerializeType = value;
                this.OnPropertyChanged("QueryStringSerializeType");
            }
        }

        /// <summary>
        /// When the user is making a method and chooses Default or Json or Xml for ContentType...
        /// They will be able to choose a DataType as the input value
        /// 
        /// Or, they can use a "static" request body, and make a "text" input show up in the
        /// flow editor
        /// </summary>
        [DataMember]
        [PropertyClassification(100, "Request Body Format", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("Method", RestInputMethod2.Get, true)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("ContentType", RestContentType2.MultipartFormData, true)]
        public RestRequestBodyFormat RequestBodyFormat
        {
            get { return this.requestBodyFormat; }
            set
            {
                this.requestBodyFormat = value;
                this.OnPropertyChanged("RequestBodyFormat");
                // This affects these properties being shown:
                this.OnPropertyChanged("SerializationFormatIsVisible");
                this.OnPropertyChanged("InputIsArrayIsVisible");
            }
        }

        /// <summary>
        /// When the user is making a method and chooses Default or Json or Xml for ContentType...
        /// They will be able to choose a DataType as the input value
        /// </summary>
        [DataMember]
        [TypePickerEditor]
        [PropertyClassification(110, "Request Body Data Type", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("RequestBodyFormat", RestRequestBodyFormat.FromDataType, false)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("Method", RestInputMethod2.Get, true)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("ContentType", RestContentType2.MultipartFormData, true)]
        public string RequestBodyDataTypeName
        {
            get { return this.requestBodyDataTypeName; }
            set
            {
                this.requestBodyDataTypeName = value;
                this.OnPropertyChanged("RequestBodyDataTypeName");
            }
        }

        /// <summary>
        /// If RequestBodyFormat is set to "FromStatic", then we'll include this
        /// text in the body, and if there are any {var} tokens here, we'll add
        /// those as input TextFields to the flow step that uses this method
        /// </summary>
        [DataMember]
        [LongTextPropertyEditor]
        [PropertyClassification(110, "Request Body", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("RequestBodyFormat", RestRequestBodyFormat.FromStatic, false)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("Method", RestInputMethod2.Get, true)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("ContentType", RestContentType2.MultipartFormData, true)]
        public string RequestBody
        {
            get { return this.requestBody; }
            set
            {
                this.requestBody = value;
                this.OnPropertyChanged("RequestBody");
                // Affects "VarsFromBody" variable:
                this.OnPropertyChanged("VarsFromBody");
            }
        }

        /// <summary>
        /// A list of the variables declared in {} in the property RequestBody
        /// </summary>
        [DataMember]
        [PropertyClassification(115, "Flow Step Variables From Body", new[] { MAIN_CATEGORY })]
        [ExcludeInDescription]
        [PropertyHiddenByValue("VarsFromBody", null, true)]
        [PropertyHiddenByValue("RequestBodyFormat", RestRequestBodyFormat.FromStatic, false)]
        [PropertyHiddenByValue("Method", RestInputMethod2.Get, true)]
        [PropertyHiddenByValue("ContentType", RestContentType2.MultipartFormData, true)]
        [ReadonlyEditor]
        public string VarsFromBody
        {
            get
            {
                List<string> varNames = RestServiceMethodStep.GetVarNamesFromBraces(this.RequestBody);
                if (varNames.Count == 0)
                {
                    // Null hides this row through its own PropertyHiddenByValue attribute when the
                    // body has no {} variables.
                    return null;
                }
                return string.Join(", ", varNames);
            }
            set
            {
                // Readonly, so do nothing
            }
        }

        /// <summary>
        /// If true, always encode serialized request body data according to the serialization format selected below.
        /// If false, use the ContentType config value to determine encoding format for each request.
        /// </summary>
        [DataMember]
        [PropertyClassification(130, "Override Serialization Format", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("Method", RestInputMethod2.Get, true)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("RequestBodyFormat", RestRequestBodyFormat.FromDataType, false)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("ContentType", RestContentType2.Unspecified, true)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("ContentType", RestContentType2.Custom, true)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("ContentType", RestContentType2.MultipartFormData, true)]
        public bool OverrideSerializationFormat
        {
            get { return this.overrideSerializationFormat; }
            set
            {
                this.overrideSerializationFormat = value;
                this.OnPropertyChanged("OverrideSerializationFormat");
                // This affects these properties being shown:
                this.OnPropertyChanged("SerializationFormatIsVisible");
                this.OnPropertyChanged("InputIsArrayIsVisible");
            }
        }

        /// <summary>
        /// Handy getter to help UI decide if SerializationFormat property
        /// should be visible in the property grid
        /// </summary>
        [PropertyHidden]
        [ExcludeInDescription]
        public bool SerializationFormatIsVisible
        {
            get
            {
                // Hidden for GET, for static or absent bodies, and for multipart. For Json, Xml
                // and FormUrlEncoded it shows only when overridden, because otherwise the content
                // type decides the format. Any other content type, such as Unspecified or Custom,
                // always shows it, since GetSerializationFormat then falls through to
                // SerializationFormat.
                if (this.Method == RestInputMethod2.Get)
                {
                    return false;
                }
                if (this.RequestBodyFormat != RestRequestBodyFormat.FromDataType)
                {
                    return false;
                }
                if (this.ContentType == RestContentType2.MultipartFormData)
                {
                    return false;
                }
                // Only show it if the format is overridden for these content types
                if (this.ContentType == RestContentType2.Json
                    || this.ContentType == RestContentType2.Xml
                    || this.ContentType == RestContentType2.FormUrlEncoded)
                {
                    if (!this.OverrideSerializationFormat)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// The serialization format (JSON, XML, etc.) to use when sending the object described by RequestBodyDataType
        /// </summary>
        [DataMember]
        [PropertyClassification(140, "Serialization Format", new[] { MAIN_CATEGORY })]
        [BooleanPropertyHidden("SerializationFormatIsVisible", false)]
        public RestSerializationFormat SerializationFormat
        {
            get { return this.serializationFormat; }
            set
            {
                // Only InputIsArrayIsVisible reads SerializationFormat, so only it is re-raised.
                this.serializationFormat = value;
                this.OnPropertyChanged("SerializationFormat");
                // This affects these properties being shown:
                this.OnPropertyChanged("InputIsArrayIsVisible");
            }
        }

        /// <summary>
        /// Handy getter to help UI decide if "InputIsArray" property
        /// should be visible in the property grid
        /// </summary>
        [PropertyHidden]
        [ExcludeInDescription]
        public bool InputIsArrayIsVisible
        {
            get
            {
                // For example, POST with a FromDataType body and Json content type with no
                // override gives true. Xml content type with the override on and
                // SerializationFormat Json also gives true. Xml with no override gives false.
                if (this.Method == RestInputMethod2.Get)
                {
                    return false;
                }
                if (this.RequestBodyFormat != RestRequestBodyFormat.FromDataType)
                {
                    return false;
                }
                if (this.ContentType == RestContentType2.Json && !this.OverrideSerializationFormat)
                {
                    return true;
                }
                if (this.SerializationFormat == RestSerializationFormat.Json && this.SerializationFormatIsVisible)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Only used if RequestDataFormat is "FromDataType" and ContentType is Json
        /// </summary>
        [DataMember]
        [PropertyClassification(145, "Input is Array", new[] { MAIN_CATEGORY })]
        [BooleanPropertyHidden("InputIsArrayIsVisible", false)]
        public bool InputIsArray
        {
            get { return this.inputIsArray; }
            set
            {
                this.inputIsArray = value;
                this.OnPropertyChanged("InputIsArray");
            }
        }

        /// <summary>
        /// Should we expect a NoOutput (void), dynamic, or a serialized data type?
        /// </summary>
        [DataMember]
        [PropertyClassification(150, "Step Output Type", new[] { MAIN_CATEGORY })]
        public RestOutputType2 OutputType
        {
            get { return this.outputType; }
            set
            {
                this.outputType = value;
                this.OnPropertyChanged("OutputType");
            }
        }

        /// <summary>
        /// Output type to deserialize the response to.
        /// This is visible only when OutputType is 'SelectType'.
        /// </summary>
        [DataMember]
        [TypePickerEditor]
        [PropertyClassification(160, "Result Data Type", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("OutputType", RestOutputType2.SelectType, false)]
        public string ResultDataTypeName
        {
            get { return this.resultDataTypeName; }
            set
            {
                this.resultDataTypeName = value;
                this.OnPropertyChanged("ResultDataTypeName");
            }
        }

        /// <summary>
        /// Deserialization format for response.
        /// This is visible only when OutputType is 'SelectType'.
        /// </summary>
        [DataMember]
        [PropertyClassification(170, "Result Deserialization Format", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("OutputType", RestOutputType2.SelectType, false)]
        public RestDeserializationFormat ResultDeserializationFormat
        {
            get { return this.resultDeserializationFormat; }
            set
            {
                this.resultDeserializationFormat = value;
                this.OnPropertyChanged("ResultDeserializationFormat");
            }
        }

        /// <summary>
        /// Only used if OutputType is "SelectType" and ResultDeserializationFormat is "Json"
        /// </summary>
        [DataMember]
        [PropertyClassification(175, "Result is Array", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("OutputType", RestOutputType2.SelectType, false)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("ResultDeserializationFormat", RestDeserializationFormat.Json, false)]
        public bool ResultIsArray
        {
            get { return this.resultIsArray; }
            set
            {
                this.resultIsArray = value;
                this.OnPropertyChanged("ResultIsArray");
            }
        }

        /// <summary>
        /// Output filename to use when receiving
        /// This is visible only when OutputType is 'Binary.'
        /// </summary>
        [DataMember]
        [PropertyClassification(180, "Output Filename", new[] { MAIN_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("OutputType", RestOutputType2.Binary, false)]
        public string OutputFilename
        {
            get { return this.outputFilename; }
            set
            {
                this.outputFilename = value;
                this.OnPropertyChanged("OutputFilename");
            }
        }

        /// <summary>
        /// Show the advanced options?  If false, they are hidden in the UI.
        /// </summary>
        [DataMember]
        [PropertyClassification(190, "Show Advanced Options", new[] { MAIN_CATEGORY })]
        public bool ShowAdvanced
        {
            get { return this.showAdvanced; }
            set
            {
                this.showAdvanced = value;
                this.OnPropertyChanged("ShowAdvanced");
            }
        }

        /// <summary>
        /// If true, this method's effective BaseUrl will come from the declared static BaseUrl property,
        /// or the flow-provided token, instead of the RESTService definition's BaseUrl - the UrlSegment will
        /// still be appended once acquired.
        /// </summary>
        [DataMember]
        [PropertyClassification(5, "Override Base URL", new[] { ADVANCED_CATEGORY })]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        public bool OverrideBaseUrl
        {
            get { return this.overrideBaseUrl; }
            set
            {
                this.overrideBaseUrl = value;
                this.OnPropertyChanged("OverrideBaseUrl");
            }
        }

        /// <summary>
        /// Which source to use when overriding the base URL.
        /// </summary>
        [DataMember]
        [PropertyClassification(6, "Base URL Source", new[] { ADVANCED_CATEGORY })]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        [BooleanPropertyHidden("OverrideBaseUrl", false)]
        public RestMethodBaseUrlOverride BaseUrlSource
        {
            get { return this.baseUrlSource; }
            set
            {
                this.baseUrlSource = value;
                this.OnPropertyChanged("BaseUrlSource");
            }
        }

        /// <summary>
        /// When OverrideBaseUrl is true, this is the base URL that this method
        /// will use, instead of the RESTService definition's BaseUrl property.
        /// Note the UrlSegment will still be appended to this value, if set.
        /// </summary>
        [DataMember]
        [PropertyClassification(7, "Static Base URL", new[] { ADVANCED_CATEGORY })]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        [BooleanPropertyHidden("OverrideBaseUrl", false)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("BaseUrlSource", RestMethodBaseUrlOverride.Static, false)]
        public string StaticBaseUrl
        {
            get { return this.staticBaseUrl; }
            set
            {
                this.staticBaseUrl = value;
                this.OnPropertyChanged("StaticBaseUrl");
            }
        }

        /// <summary>
        /// The "Accept" header in the request to this method, or null if the accept header isn't required
        /// </summary>
        [DataMember]
        [PropertyClassification(10, "Accept", new[] { ADVANCED_CATEGORY })]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        public string Accept
        {
            get { return this.accept; }
            set
            {
                this.accept = value;
                this.OnPropertyChanged("Accept");
            }
        }

        /// <summary>
        /// Any additional HTTP headers that should be included with the request
        /// </summary>
        [DataMember]
        [PropertyClassification(20, "Additional HTTP Headers", new[] { ADVANCED_CATEGORY })]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        public RestHttpHeader[] AdditionalHeaders
        {
            get
            {
                return this.additionalHeaders;
            }
            set
            {
                this.additionalHeaders = value;
                this.OnPropertyChanged("AdditionalHeaders");
            }
        }

        /// <summary>
        /// If true, the method's HTTP request will contain the "Expect: 100-continue" header,
        /// which may be required by certain integrations to function property.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool expect100Continue = true;

        // Defaults to true. Read leaves that default in place when the stream lacks the value.
        [DataMember]
        [PropertyClassification(25, "Expect: 100-continue", new[] { ADVANCED_CATEGORY })]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        public bool Expect100Continue
        {
            get { return this.expect100Continue; }
            set
            {
                this.expect100Continue = value;
                this.OnPropertyChanged("Expect100Continue");
            }
        }

        /// <summary>
        /// If true, this method's authentication settings are used instead of
        /// the RESTService definition's authentication settings.
        /// </summary>
        [DataMember]
        [PropertyClassification(30, "Override Authentication", new[] { ADVANCED_CATEGORY })]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        public bool OverrideAuthentication
        {
            get { return this.overrideAuthentication; }
            set
            {
                this.overrideAuthentication = value;
                this.OnPropertyChanged("OverrideAuthentication");
            }
        }

        /// <summary>
        /// How a flow will authentication with this service will need to be handled.
        /// Note: Other properties must be set to fully make
        /// use of selected authorization (e.g. the token when using OAuth)
        /// </summary>
        [ORMField]
        [WritableValue]
        private RestServiceAuthType authType;

        [DataMember]
        [PropertyClassification(40, "Authentication", new[] { ADVANCED_CATEGORY })]
        [EnumEditor(TorveNor.Design.Properties.SelectStringEditorType.RadioList, true)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        public RestServiceAuthType AuthType
        {
            get { return this.authType; }
            set
            {
                this.authType = value;
                this.OnPropertyChanged("AuthType");
            }
        }

        /// <summary>
        /// Sets whether or not SSL certificate checking is ignored on each request.  This flag will 
        /// be inherited from service by default, but can be overridden individually here by the user.
        /// </summary>
        [ORMField("ignore_cert_errs")]
        [WritableValue]
        private bool ignoreCertificateErrors = false;

        [DataMember]
        [PropertyClassification(50, "Ignore Server Certificate Errors", new[] { ADVANCED_CATEGORY })]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        public bool IgnoreCertificateErrors
        {
            get { return this.ignoreCertificateErrors; }
            set
            {
                this.ignoreCertificateErrors = value;
                this.OnPropertyChanged("IgnoreCertificateErrors");
            }
        }

        /// <summary>
        /// A toggle to determine whether 2-way SSL authentication (aka mutual certificate authentication) 
        /// will be used, or if 1-way SSL authentication (server certificates only) will be used.
        /// </summary>
        [ORMField("ssl_mutual_auth")]
        [WritableValue]
        private bool sslMutualAuthentication;

        [DataMember]
        [PropertyClassification(60, "Enable Mutual Authentication", new[] { ADVANCED_CATEGORY })]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        public bool SslMutualAuthentication
        {
            get { return this.sslMutualAuthentication; }
            set
            {
                this.sslMutualAuthentication = value;
                this.OnPropertyChanged("SslMutualAuthentication");
            }
        }

        /// <summary>
        /// The PFX certificate to use with SSL 2-way/mutual authentication.
        /// Contents of the file are encrypted and must be accessed via PfxCertificate.
        /// </summary>
        [ORMField(typeof(ORMBinaryFieldConverter))]
        [WritableValue]
        private FileData pfxCertificate;

        [DataMember]
        [PropertyClassification(10, "P12/PFX Certificate", new[] { MUTUAL_AUTH_CATEGORY })]
        [TorveNor.Design.Properties.BooleanPropertyHidden("SslMutualAuthentication", false)]
        public FileData PfxCertificate
        {
            // The field holds the enciphered form, and reads return it deciphered. If deciphering
            // throws, the error is logged and the stored form is returned unchanged. Null stays
            // null.
            get
            {
                if (pfxCertificate == null)
                    return null;

                try
                {
                    return HttpUtilities.DecipherFileDataContents(pfxCertificate);
                }
                catch (Exception ex)
                {
                    LogConstants.INTEGRATIONS.Error(ex);
                    return this.pfxCertificate;
                }
            }
            set
            {
                if (value == null)
                {
                    this.pfxCertificate = null;
                }
                else
                {
                    // The field keeps the caller's own instance, so enciphering is applied to that
                    // same object.
                    this.pfxCertificate = value;
                    HttpUtilities.EncipherFileDataContents(this.pfxCertificate);
                }
                
                this.OnPropertyChanged("PfxCertificate");
            }
        }

        /// <summary>
        /// The password to the PFX certificate in use (if authentication is enabled).
        /// This is the password that will be used if no flow-based password is provided.
        /// Contents of the property/field are encrypted and must be accessed via MutualAuthPfxPassword.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string mutualAuthPfxPassword;

        [DataMember]
        [PropertyClassification(11, "P12/PFX Password", new[] { MUTUAL_AUTH_CATEGORY })]
        [TorveNor.Design.Properties.BooleanPropertyHidden("SslMutualAuthentication", false)]
        [TorveNor.Design.Properties.Attributes.PasswordText]
        public string MutualAuthPfxPassword
        {
            get
            {
                // The field holds EncipherString output, and reads decipher it. On failure the
                // error is logged and the stored text is returned as is.
                if (mutualAuthPfxPassword == null)
                    return null;

                try
                {
                    return HttpUtilities.DecipherString(mutualAuthPfxPassword);
                }
                catch (Exception ex)
                {
                    LogConstants.INTEGRATIONS.Error(ex);
                    return mutualAuthPfxPassword;
                }
            }
            set
            {
                if (value == null)
                {
                    this.mutualAuthPfxPassword = null;
                }
                else
                {
                    this.mutualAuthPfxPassword = HttpUtilities.EncipherString(value);
                }

                this.OnPropertyChanged("MutualAuthPfxPassword");
            }
        }

        /// <summary>
        /// Sets whether or not basic-type requests use HTTP's built-in Basic Auth by sending
        /// a pre-authenticated request. This flag will be inherited from service by default, 
        /// but can be overridden individually here by the user. Only applicable for Basic authentication.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool preAuthenticateRequest = false;

        [DataMember]
        [PropertyClassification(10, "Pre-Authenticate Request", new[] { BASIC_AUTH_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("AuthType", RestServiceAuthType.Basic, false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        public bool PreAuthenticateRequest
        {
            get { return this.preAuthenticateRequest; }
            set
            {
                this.preAuthenticateRequest = value;
                this.OnPropertyChanged("PreAuthenticateRequest");
            }
        }

        /// <summary>
        /// Determines if we should use the static username and password for this particular
        /// REST method. This flag will be inherited from service by default, but can be overridden 
        /// individually here by the user. Only applicable for Basic authentication.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool useStaticBasicCreds = false;

        [DataMember]
        [PropertyClassification(20, "Use Static Credentials", new[] { BASIC_AUTH_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("AuthType", RestServiceAuthType.Basic, false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        public bool UseStaticBasicCreds
        {
            get { return this.useStaticBasicCreds; }
            set
            {
                this.useStaticBasicCreds = value;
                this.OnPropertyChanged("UseStaticBasicCreds");
            }
        }

        /// <summary>
        /// Username to log in with, if the auth type is Basic
        /// </summary>
        [ORMField]
        [WritableValue]
        private string username;

        [DataMember]
        [PropertyClassification(21, "Username", new[] { BASIC_AUTH_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("AuthType", RestServiceAuthType.Basic, false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseStaticBasicCreds", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        public string Username
        {
            get { return this.username; }
            set
            {
                this.username = value;
                this.OnPropertyChanged("Username");
            }
        }

        /// <summary>
        /// Password to log in with, if the auth type is Basic
        /// </summary>
        [ORMField]
        [WritableValue]
        private string password;

        [DataMember]
        [PropertyClassification(22, "Password", new[] { BASIC_AUTH_CATEGORY })]
        [PasswordText]
        [ExcludeInDescription]
        [TorveNor.Design.Properties.PropertyHiddenByValue("AuthType", RestServiceAuthType.Basic, false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseStaticBasicCreds", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        public string Password
        {
            get { return this.password; }
            set
            {
                this.password = value;
                this.OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Some implementations of OAuth use an equal-sign delimited
        /// format of consumer key and token ID, to place in the Authorization
        /// header of the request. It's a de-facto standard, but it varies depending
        /// on what service you're connecting to.
        /// Set this switch to true if that's required, then set the custom tag in the box below
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool useCustomTagInAuthorizationHeader = false;

        [DataMember]
        [PropertyClassification(10, "Use Custom Tag in Auth Header (OAuth is Default)", new[] { OAUTH_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("AuthType", RestServiceAuthType.OAuth, false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        public bool UseCustomTagInAuthorizationHeader
        {
            get { return this.useCustomTagInAuthorizationHeader; }
            set
            {
                this.useCustomTagInAuthorizationHeader = value;
                this.OnPropertyChanged("UseCustomTagInAuthorizationHeader");
            }
        }

        /// <summary>
        /// When using OAuth with tokens, some services want "OAuth Token" in the Authorization
        /// header instead of "OAuth".
        /// If there are custom tags declared here - we want to use them - and set it to true.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string customTagForAuthorizationHeader = null;

        [DataMember]
        [PropertyClassification(11, "Custom Tag for Auth Header", new[] { OAUTH_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("AuthType", RestServiceAuthType.OAuth, false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseCustomTagInAuthorizationHeader", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        public string CustomTagForAuthorizationHeader
        {
            get { return this.customTagForAuthorizationHeader; }
            set
            {
                this.customTagForAuthorizationHeader = value;
                this.OnPropertyChanged("CustomTagForAuthorizationHeader");
            }
        }

        /// <summary>
        /// If true, the static OAuth token below is used when making the HTTP request,
        /// if authentication type is OAuth.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool useStaticTokenId;

        [DataMember]
        [PropertyClassification(20, "Use Static OAuth Token", new[] { OAUTH_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("AuthType", RestServiceAuthType.OAuth, false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseSignedOAuth1", true)]
        public bool UseStaticTokenId
        {
            get { return this.useStaticTokenId; }
            set
            {
                this.useStaticTokenId = value;
                this.OnPropertyChanged("UseStaticTokenId");
            }
        }

        /// <summary>
        /// OAuth token to use when making the HTTP request,
        /// if authentication type is OAuth.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string tokenId;

        [DataMember]
        [PropertyClassification(21, "OAuth Token", new[] { OAUTH_CATEGORY })]
        [TorveNor.Design.Properties.Attributes.TokenPicker]
        [TorveNor.Design.Properties.PropertyHiddenByValue("AuthType", RestServiceAuthType.OAuth, false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseStaticTokenId", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseSignedOAuth1", true)]
        public string TokenId
        {
            get { return this.tokenId; }
            set
            {
                this.tokenId = value;
                this.OnPropertyChanged("TokenId");
            }
        }

        /// <summary>
        /// OAuth 1.0 token format is hardcoded, so support it here as a specific auth type (or off)
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool useSignedOAuth1 = false;

        [DataMember]
        [PropertyClassification(30, "Direct OAuth1 Signed Request", new[] { OAUTH_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("AuthType", RestServiceAuthType.OAuth, false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseStaticTokenId", true)]
        public bool UseSignedOAuth1
        {
            get { return this.useSignedOAuth1; }
            set
            {
                this.useSignedOAuth1 = value;
                this.OnPropertyChanged("UseSignedOAuth1");
            }
        }

        /// <summary>
        /// The OAuth1 consumer key for this integration to connect to a method available via RSA-SHA1 signature
        /// </summary>
        [ORMField]
        [WritableValue]
        private string consumerKey;

        [DataMember]
        [PropertyClassification(31, "Consumer Key", new[] { OAUTH_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("AuthType", RestServiceAuthType.OAuth, false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseSignedOAuth1", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseStaticTokenId", true)]
        public string ConsumerKey
        {
            get { return this.consumerKey; }
            set
            {
                this.consumerKey = value;
                this.OnPropertyChanged("ConsumerKey");
            }
        }
        
        /// <summary>
        /// The OAuth1 (initial) data that the host will need in order to sign this
        /// request. Typically, this will be "Key=<PEM Key>", when using the conventional 2-legged OAuth
        /// </summary>
        [ORMField]
        [WritableValue]
        private string initialTokenData;

        [DataMember]
        [PropertyClassification(32, "Initial Token Data", new[] { OAUTH_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("AuthType", RestServiceAuthType.OAuth, false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseSignedOAuth1", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseStaticTokenId", true)]
        public string InitialTokenData
        {
            get { return this.initialTokenData; }
            set
            {
                this.initialTokenData = value;
                this.OnPropertyChanged("InitialTokenData");
            }
        }

        /// <summary>
        /// The certificate to read from. This should be a valid folder path + "\filename.pfx"
        /// </summary>
        [ORMField]
        [WritableValue]
        private string pfxFilename;

        [DataMember]
        [PropertyClassification(33, "PFX Filename", new[] { OAUTH_CATEGORY })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("AuthType", RestServiceAuthType.OAuth, false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseSignedOAuth1", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseStaticTokenId", true)]
        public string PfxFilename
        {
            get { return this.pfxFilename; }
            set
            {
                this.pfxFilename = value;
                this.OnPropertyChanged("PfxFilename");
            }
        }

        /// <summary>
        /// PFX Password, if we're using a cert (and thus signing the request) for OAuth REST method
        /// </summary>
        [ORMField]
        [WritableValue]
        private string pfxPassword;

        [DataMember]
        [PropertyClassification(34, "PFX Password", new[] { OAUTH_CATEGORY })]
        [PasswordText]
        [TorveNor.Design.Properties.PropertyHiddenByValue("AuthType", RestServiceAuthType.OAuth, false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseSignedOAuth1", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("ShowAdvanced", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("OverrideAuthentication", false)]
        [TorveNor.Design.Properties.BooleanPropertyHidden("UseStaticTokenId", true)]
        public string PfxPassword
        {
            get { return this.pfxPassword; }
            set
            {
                this.pfxPassword = value;
                this.OnPropertyChanged("PfxPassword");
            }
        }
        #endregion

        /// <summary>
        /// Gets the service definition that defines the base URL, etc. for this method
        /// </summary>
        /// <returns></returns>
        public RESTService GetService()
        {
            // Throws InvalidOperationException when there is no folder ID. Throws LoggedException
            // when the folder or its RESTService extension data is missing. ServiceBaseUrl,
            // GetHeaders and GetValidationIssues all pass these on.
            if (string.IsNullOrEmpty(this.EntityFolderID))
            {
                throw new InvalidOperationException("Can't find RESTService: RESTMethod is not in a folder");
            }

            TorveNor.ServiceLayer.Services.Folder.Folder folder = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>().Fetch(this.EntityFolderID, false, false);
            if (folder == null)
            {
                throw new LoggedException("Folder " + this.EntityFolderID + " not found");
            }

            RESTService service = folder.GetExtensionData<RESTService>();
            if (service == null)
            {
                throw new LoggedException("Extension data not found for folder " + this.EntityFolderID);
            }
            return service;
        }


        /// <summary>
        /// Returns the HTTP method name that will be used in the request
        /// </summary>
        /// <returns></returns>
        public string GetHttpMethod()
        {
            // Use the custom method, if the user chose Custom
            if (this.Method != RestInputMethod2.Custom)
            {
                // The enum name is upper-cased, for example Get becomes "GET", so member names
                // must spell the HTTP verb.
                return this.Method.ToString().ToUpper();
            }
            // Returned as entered, with no case change. It may be null or empty, which
            // GetValidationIssues reports as fatal.
            return this.CustomMethod;
        }

        /// <summary>
        /// Converts the enum for Content Type to its actual value
        /// that will be presented as an HTTP header
        /// </summary>
        /// <returns></returns>
        public string GetContentType()
        {
            // Custom returns CustomContentType as entered. Any value not listed, including
            // Unspecified, yields null.
            switch (this.ContentType)
            {
                case RestContentType2.Json:
                    return "application/json";
                case RestContentType2.Xml:
                    return "application/xml";
                case RestContentType2.FormUrlEncoded:
                    return "application/x-www-form-urlencoded";
                case RestContentType2.MultipartFormData:
                    return "multipart/form-data";
                case RestContentType2.Custom:
                    return this.CustomContentType;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the effective method serialization format i.e. for Json, return Json, based on ContentType,
        /// unless the format is overridden, then pick up the method's format. 
        /// </summary>
        public RestSerializationFormat GetSerializationFormat()
        {
            // Without the override, the Json, Xml and FormUrlEncoded content types decide the
            // format. With the override, or for any other content type, the stored
            // SerializationFormat is used. For example, ContentType Xml with no override gives Xml
            // even if SerializationFormat holds Json.
            if (!this.OverrideSerializationFormat)
            {
                if (this.ContentType == RestContentType2.Json)
                {
                    return RestSerializationFormat.Json;
                }
                else if (this.ContentType == RestContentType2.Xml)
                {
                    return RestSerializationFormat.Xml;
                }
                else if (this.ContentType == RestContentType2.FormUrlEncoded)
                {
                    return RestSerializationFormat.FormUrlEncoded;
                }
            }
            return this.SerializationFormat;
        }

        public Type GetInputDataType()
        {
            // Null whenever the body is not built from a data type, whatever
            // RequestBodyDataTypeName holds.
            if (this.RequestBodyFormat != RestRequestBodyFormat.FromDataType)
            {
                return null;
            }

            return TypeUtilities.FindTypeByFullName(this.RequestBodyDataTypeName, true);
        }

        public Type GetResultDataType()
        {
            // Null for every output type except SelectType, whatever ResultDataTypeName holds.
            if (this.OutputType != RestOutputType2.SelectType)
            {
                return null;
            }

            return TypeUtilities.FindTypeByFullName(this.ResultDataTypeName, true);
        }

        /// <summary>
        /// Gets method-level custom headers and combines them with service-defined ones
        /// </summary>
        /// <returns></returns>
        public RestHttpHeader[] GetHeaders()
        {
            // Method headers come first and win on key. A service header is dropped when a method
            // header has the same key, compared with case-sensitive ordinal equality. For example,
            // method [A] with service [A, B] gives the method's A, then the service's B. Duplicate
            // keys within one list are all kept. This calls GetService, so it throws when the
            // method has no folder or service.
            List<RestHttpHeader> combinedHeaders = new List<RestHttpHeader>(this.AdditionalHeaders ?? new RestHttpHeader[] { });
            // The keys are taken before service headers are added, so the filter below only
            // compares against method keys.
            List<string> keys = combinedHeaders.Select(x => x.Key).ToList();

            RestHttpHeader[] serviceHeaders = this.GetService().AdditionalHeaders;
            if (serviceHeaders != null)
            {
                combinedHeaders.AddRange(serviceHeaders.Where(x => !keys.Contains(x.Key)));
            }
            return combinedHeaders.ToArray();
        }

        public override void BeforeSave()
        {
            if (string.IsNullOrEmpty(this.EntityName))
            {
                // Used when the name is left blank. For example, Method Get with UrlSegment
                // "/users/{id}" gives "GET /users/{id}", and with no segment just "GET".
                if (!string.IsNullOrEmpty(this.UrlSegment))
                {
                    this.EntityName = this.GetHttpMethod() + ' ' + this.UrlSegment;
                }
                else
                {
                    this.EntityName = this.GetHttpMethod();
                }
            }
            // Convert previously-unset serialization formats (that were going to be JSON) to overridden
            if (this.upgradeForFormUrlEncoded == true)
            {
                this.CheckSerializationFormatUpgrade(false);
            }

            // Written false on every save, so a record saved here never takes either upgrade path
            // again.
            this.upgradeForFormUrlEncoded = false;
            base.BeforeSave();
        }

        public override void AfterRead()
        {
            // If the record does not qualify, the flag stays null and this check repeats on every
            // read until the next save writes false.
            if (this.upgradeForFormUrlEncoded == null)
            {
                this.CheckSerializationFormatUpgrade(true);
            }
            
            base.AfterRead();
        }

        /// <summary>
        /// Upgrade (for default serialization format=Json) RESTMethods using FormUrlEncoded content type
        /// by setting "OverrideSerializationFormat" to true.
        /// </summary>
        private void CheckSerializationFormatUpgrade(bool save)
        {
            // Only FromDataType bodies sent as form-URL-encoded with no override qualify. For
            // these, GetSerializationFormat would derive FormUrlEncoded from the content type.
            // Turning the override on makes it return the stored SerializationFormat instead, so a
            // stored Json stays Json. A record whose stored format already is FormUrlEncoded gives
            // the same result either way and is left alone.
            if (this.RequestBodyFormat == RestRequestBodyFormat.FromDataType
                && this.ContentType == RestContentType2.FormUrlEncoded 
                && this.SerializationFormat != RestSerializationFormat.FormUrlEncoded
                && this.OverrideSerializationFormat == false
            )
            {
                this.OverrideSerializationFormat = true;
                // Cleared before Store, so the record written here carries false and later reads
                // skip the check.
                this.upgradeForFormUrlEncoded = false;
                // AfterRead passes true so the change is persisted at once. BeforeSave passes
                // false because the entity is already on its way to being saved.
                if (save)
                {
                    this.Store();
                }
            }
        }

        /// <summary>
        /// Returns a list of warnings about this method, for the UI.
        /// </summary>
        /// <returns></returns>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();

            // Base URL is also valid as global/service level config
            string effectiveBaseUrl = this.GetService().RestServiceUrl;

            // The base URL is the service's by default and StaticBaseUrl under a static override.
            // It is null when taken from a token, which is only known when the step runs.
            if (this.OverrideBaseUrl)
            {
                if (this.BaseUrlSource == RestMethodBaseUrlOverride.Static)
                {
                    effectiveBaseUrl = this.StaticBaseUrl;
                } 
                else
                {
                    // Token is input based, can't validate at this stage
                    effectiveBaseUrl = null;
                }
            }

            // Auth configuration is valid as a global
            IRestServiceAuthConfig effectiveAuthConfig = this.OverrideAuthentication ? this : (IRestServiceAuthConfig)this.GetService();

            // The method's own auth settings are checked only while they replace the service's.
            if (this.OverrideAuthentication)
            {
                validationIssues.AddRange(RESTService.GetAuthConfigValidationIssues(this));
            }

            // Make sure there's no leading slash on url segment if base url is already present
            if (!this.OverrideBaseUrl || this.BaseUrlSource == RestMethodBaseUrlOverride.Static)
            {
                if (!string.IsNullOrEmpty(effectiveBaseUrl) && !string.IsNullOrEmpty(this.UrlSegment))
                {
                    bool hasTrailingSlash = effectiveBaseUrl.EndsWith("/");
                    bool hasLeadingSlash = this.UrlSegment.StartsWith("/");

                    if (hasTrailingSlash && hasLeadingSlash)
                    {
                        validationIssues.Add(new ValidationIssue(this, "Base URL + relative URL contains two adjacent slashes - only one will be used in combined URL", "", BreakLevel.Warning, nameof(this.UrlSegment)));
                    }
                    if (!hasTrailingSlash && !hasLeadingSlash)
                    {
                        validationIssues.Add(new ValidationIssue(this, "No slash between base and relative URL - slash will be added at runtime", "", BreakLevel.Warning, nameof(this.UrlSegment)));
                    }
                }

                // Fatal when empty. Under a static override this means StaticBaseUrl itself is
                // empty.
                if (string.IsNullOrEmpty(effectiveBaseUrl))
                {
                    validationIssues.Add(new ValidationIssue(this, "Base URL is not configured", "", BreakLevel.Fatal));
                }
            }

            if (this.OverrideBaseUrl && this.BaseUrlSource == RestMethodBaseUrlOverride.FromToken)
            {
                // A token-supplied base URL needs OAuth tokens from the effective auth config.
                // Signed OAuth1, or any non-OAuth auth type, is fatal.
                if (effectiveAuthConfig.AuthType != RestServiceAuthType.OAuth || effectiveAuthConfig.UseSignedOAuth1)
                {
                    validationIssues.Add(new ValidationIssue(this, "Auth is not configured to use OAuth tokens", "", BreakLevel.Fatal, nameof(this.BaseUrlSource)));
                }
            }

            if (this.ContentType == RestContentType2.Custom && string.IsNullOrEmpty(this.CustomContentType))
            {
                validationIssues.Add(new ValidationIssue(this, "Content type missing", "", BreakLevel.Fatal, nameof(this.CustomContentType)));
            }

            if (this.Method == RestInputMethod2.Custom && string.IsNullOrEmpty(this.CustomMethod))
            {
                validationIssues.Add(new ValidationIssue(this, "HTTP method missing", "", BreakLevel.Fatal, nameof(this.CustomMethod)));
            }

            // A body type is required only for non-GET methods, and a query-string type only for
            // GET with SerializeToQueryString. Each branch ignores the other's settings.
            if (this.Method != RestInputMethod2.Get)
            {
                if (this.RequestBodyFormat == RestRequestBodyFormat.FromDataType && string.IsNullOrEmpty(this.RequestBodyDataTypeName))
                {
                    validationIssues.Add(new ValidationIssue(this, "No request body data type chosen", "", BreakLevel.Fatal, nameof(this.RequestBodyDataTypeName)));
                }
            }
            else if (this.SerializeToQueryString && string.IsNullOrEmpty(this.QueryStringSerializeType))
            {
                validationIssues.Add(new ValidationIssue(this, "No query string data type chosen", "", BreakLevel.Fatal, nameof(this.QueryStringSerializeType)));
            }

            if (this.OutputType == RestOutputType2.SelectType
                && string.IsNullOrEmpty(this.ResultDataTypeName))
            {
                validationIssues.Add(new ValidationIssue(this, "No result data type chosen", "", BreakLevel.Fatal, nameof(this.ResultDataTypeName)));
            }

            if (this.OutputType == RestOutputType2.Binary
                && string.IsNullOrEmpty(this.OutputFilename))
            {
                // A missing binary filename is only a warning.
                validationIssues.Add(new ValidationIssue(this, "No filename specified", "", BreakLevel.Warning, nameof(this.OutputFilename)));
            }



            // Look for variable names in step inputs, detecting:
            // 1) Holes (no vars at all)
            // 2) Duplicates (two different vars with same name)

            List<string> variableNames = new List<string>();
            // Every step input name is gathered here so that a name used twice, or one clashing
            // with the chosen data type, can be reported below.
            foreach (string variableName in RestServiceMethodStep.GetVarNamesFromBraces(effectiveBaseUrl))
            {
                variableNames.Add(variableName);
            }
            foreach (string variableName in RestServiceMethodStep.GetVarNamesFromBraces(this.UrlSegment))
            {
                variableNames.Add(variableName);
            }

            // Add "custom headers", but not "plain headers"
            var customHeaders = this.GetHeaders().Where(x => !x.UseConstantValue);
            foreach (RestHttpHeader header in customHeaders)
            {
                variableNames.Add(header.VariableName);
            }

            if (this.Method != RestInputMethod2.Get)
            {
                if (this.RequestBodyFormat == RestRequestBodyFormat.FromStatic)
                {
                    foreach (string variableName in RestServiceMethodStep.GetVarNamesFromBraces(this.RequestBody))
                    {
                        variableNames.Add(variableName);
                    }
                }
                else if (this.RequestBodyFormat == RestRequestBodyFormat.FromDataType)
                {
                    // Input value is a list, not the type
                    bool inputIsArray = this.InputIsArrayIsVisible && this.InputIsArray;

                    Type dataType = TypeUtilities.FindTypeByFullName(this.RequestBodyDataTypeName, false);
                    // A single object is passed under the type's short Name, for example
                    // "Customer", so a URL or header variable called "Customer" conflicts with it.
                    // List inputs are keyed "List of Customer" and are not checked.
                    if (dataType != null && !inputIsArray)
                    {
                        if (variableNames.Where(x => x == dataType.Name).Count() > 0)
                        {
                            validationIssues.Add(new ValidationIssue(this, @"Variable name conflicts with chosen data type '" + dataType.Name + "'", "", BreakLevel.Fatal));
                        }
                    }
                }
            }
            else
            {
                if (this.SerializeToQueryString)
                {
                    Type dataType = TypeUtilities.FindTypeByFullName(this.QueryStringSerializeType, false);
                    if (dataType != null)
                    {
                        if (variableNames.Where(x => x == dataType.Name).Count() > 0)
                        {
                            validationIssues.Add(new ValidationIssue(this, @"Variable name conflicts with chosen query string data type '" + dataType.Name + "'", "", BreakLevel.Fatal));
                        }
                    }
                }
            }

            // Check if authentication type requires variables for username and password inputs
            if (effectiveAuthConfig.AuthType == RestServiceAuthType.Basic && effectiveAuthConfig.UseStaticBasicCreds == false)
            {
                variableNames.Add("Username");
                variableNames.Add("Password");
            }

            // Go back and look for duplicates (groups of the same var name )
            foreach (var group in variableNames.GroupBy(x => x))
            {
                int matchCount = group.Count();
                if (matchCount > 1)
                {
                    // For example, 2 occurrences read "both" and 3 read "all 3". Grouping is
                    // case-sensitive, so "Id" and "id" are separate names.
                    string listOfTimes = (matchCount == 2 ? "both" : "all " + matchCount);
                    validationIssues.Add(new ValidationIssue(this, "Variable '" + group.Key + "' appears " + matchCount + " times. (The same value will be used for " + listOfTimes + ".)", "", BreakLevel.Warning));
                }
            }



            // Look for conflicts between method headers and service headers
            RestHttpHeader[] methodHeaders = this.AdditionalHeaders ?? new RestHttpHeader[] { };
            RestHttpHeader[] serviceHeaders = this.GetService().AdditionalHeaders ?? new RestHttpHeader[] { };

            // Intersect yields each shared key once, even if it repeats in either list. It uses
            // the same case-sensitive match GetHeaders uses to let the method header win.
            string[] overlaps = methodHeaders
                .Select(x => x.Key)
                .Intersect(serviceHeaders.Select(x => x.Key))
                .ToArray();

            foreach (string overlap in overlaps)
            {
                validationIssues.Add(new ValidationIssue(this, "Header '" + overlap + "' overrides header from service definition", "", BreakLevel.Warning, nameof(this.AdditionalHeaders)));
            }

            return validationIssues.ToArray();
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actionTypes = new List<BaseActionType>(base.GetActions(userContext, types));
            // Edit works on this instance. Copy passes GetCopyForEditing, so the editor receives a
            // new object. Both save through SaveRestMethod, and Order sets their position in the
            // menu.
            actionTypes.Add(new EditObjectAction(typeof(RESTMethod), "Edit Method", "", "", "Edit REST Service Method", this, this.SaveRestMethod)
            {
                Order = 1
            });
            actionTypes.Add(new EditObjectAction(typeof(RESTMethod), "Copy Method", "", "", "Edit REST Service Method", this.GetCopyForEditing, this.SaveRestMethod) 
            { 
                Order = 2 
            });
            actionTypes.Add(new DeleteEntityAction(typeof(RESTMethod), "Delete Method", "") 
            { 
                Order = 3 
            });
            // The test action builds its form with GetMethodTestProvider and hands the filled
            // provider to MethodTestProviderCallback.
            actionTypes.Add(new EditUserProviderAction("Test Method", "", "", this.GetMethodTestProvider, MethodTestProviderCallback, null));
            return actionTypes.ToArray();
        }

        private RESTMethod GetCopyForEditing()
        {
            RestHttpHeader[] copyHeaders = null;
            if (this.AdditionalHeaders != null)
            {
                // New header objects are built so that editing the copy's headers does not change
                // this method's entries.
                copyHeaders = AdditionalHeaders.Select(header => new RestHttpHeader()
                {
                    ConstantValue = header.ConstantValue, 
                    Key = header.Key, 
                    UseConstantValue = header.UseConstantValue, 
                    VariableName = header.VariableName
                }).ToArray();
            }

            // The copy keeps EntityFolderID so it lands under the same service, and it gets no
            // RestMethodId. Values pass through the getters and setters, so change notifications
            // fire during construction.
            return new RESTMethod()
            { 
                EntityName = "Copy of " + EntityName,
                AdditionalHeaders = copyHeaders,
                EntityFolderID = this.EntityFolderID, 
                Accept = this.Accept,
                AuthType = this.AuthType,
                BaseUrlSource = this.BaseUrlSource,
                ConsumerKey = this.ConsumerKey,
                ContentType = this.ContentType,
                CustomContentType = this.CustomContentType,
                CustomMethod = this.CustomMethod,
                CustomTagForAuthorizationHeader = this.CustomTagForAuthorizationHeader,
                EntityDescription = this.EntityDescription,
                Expect100Continue = this.Expect100Continue,
                IgnoreCertificateErrors = this.IgnoreCertificateErrors,
                InitialTokenData = this.InitialTokenData,
                InputIsArray = this.InputIsArray,
                Method = this.Method,
                OutputFilename = this.OutputFilename,
                OutputType = this.OutputType,
                OverrideAuthentication = this.OverrideAuthentication,
                OverrideBaseUrl = this.OverrideBaseUrl,
                OverrideSerializationFormat = this.OverrideSerializationFormat,
                Password = this.Password,
                PfxFilename = this.PfxFilename,
                PfxPassword = this.PfxPassword,
                PreAuthenticateRequest = this.PreAuthenticateRequest,
                RequestBody = this.RequestBody,
                RequestBodyDataTypeName = this.RequestBodyDataTypeName,
                RequestBodyFormat = this.RequestBodyFormat,
                ResultDataTypeName = this.ResultDataTypeName,
                ResultDeserializationFormat = this.ResultDeserializationFormat,
                ResultIsArray = this.ResultIsArray,
                SerializationFormat = this.SerializationFormat,
                SerializeToQueryString = this.SerializeToQueryString,
                QueryStringSerializeType = this.QueryStringSerializeType,
                SslMutualAuthentication = this.SslMutualAuthentication,
                PfxCertificate = this.PfxCertificate,
                MutualAuthPfxPassword = this.MutualAuthPfxPassword,
                ShowAdvanced = this.ShowAdvanced, 
                StaticBaseUrl = this.StaticBaseUrl, 
                TokenEncodingType = this.TokenEncodingType,
                TokenId = this.TokenId,
                UrlSegment = this.UrlSegment,
                UseCustomTagInAuthorizationHeader = this.UseCustomTagInAuthorizationHeader,
                Username = this.Username,
                UseSignedOAuth1 = this.UseSignedOAuth1,
                UseStaticBasicCreds = this.UseStaticBasicCreds,
                UseStaticTokenId = this.UseStaticTokenId
            };
        }

        // Anything that is not a RESTMethod is ignored without error.
        private void SaveRestMethod(AbstractUserContext userContext, object obj)
        {
            (obj as RESTMethod)?.Store();
        }

        internal static void MethodTestProviderCallback(IContextProvider sender)
        {
            // The sender is expected to be the blender built by GetMethodTestProvider. Anything
            // else leaves providers null and ends in the LoggedException below.
            IContextProvider[] providers = (sender as BlenderContextProvider)?.GetProviders();

            RESTMethodTestData methodTestData = (providers != null
                ? providers.OfType<ReflectionContextProvider>().FirstOrDefault()?.Target
                : null) as RESTMethodTestData;

            IDictionary<string, string> dictData = providers != null
                ? providers.OfType<DictionaryContextProvider>().FirstOrDefault()?.Values
                : null;

            if (methodTestData == null || dictData == null)
            {
                throw new LoggedException("Couldn't find data in context provider");
            }

            RestServiceMethodStep methodStep = new RestServiceMethodStep(methodTestData.RESTMethodId);
            // The static callback has no instance, so the method is fetched again by the id
            // carried in the test data.
            RESTMethod method = methodStep.GetRestServiceMethod(true);
            // Dictionary values arrive as strings, including fields left at their initial "".
            StepStartData stepData = new StepStartData(dictData.ToDictionary(pair => pair.Key, pair => (object)pair.Value), null, null);

            // These keys must equal the step input names that GetMethodTestProvider matched:
            // "Username", "Password", "OAuth Token", "Binary Data" and "Multipart Form Data".
            if (methodTestData.GetBasicAuth == true)
            {
                stepData.Add("Username", methodTestData.Username);
                stepData.Add("Password", methodTestData.Password);
            }
            if (methodTestData.GetOAuthToken == true)
            {
                stepData.Add("OAuth Token", methodTestData.OAuthToken);
            }
            if (methodTestData.GetFile == true)
            {
                // A missing file adds the key with a null value rather than skipping it.
                stepData.Add("Binary Data", methodTestData.File?.Contents);
            }
            if (methodTestData.GetMultiPartFormData == true)
            {
                stepData.Add("Multipart Form Data", methodTestData.MultiPartFormData);
            }

            if (method.Method != RestInputMethod2.Get && method.RequestBodyFormat == RestRequestBodyFormat.FromDataType)
            {
                // Uses the same visibility rule as validation, so the list form applies only while
                // InputIsArray is shown.
                bool inputIsArray = method.InputIsArrayIsVisible && method.InputIsArray;
                Type inputType = method.GetInputDataType();
                string inputName = inputIsArray ? "Request Body - " + inputType.Name + " List" : "Request Body - " + inputType.Name;

                DynamicObjectContextProvider dynamicContextProvider = providers != null
                    ? providers.OfType<DynamicObjectContextProvider>().FirstOrDefault() 
                    : null;

                if (dynamicContextProvider == null)
                {
                    throw new LoggedException("Couldn't find context provider for request body");
                }

                // Only the first entry of the dynamic provider's data is read. A null Data, entry
                // or value throws with the form label, for example "Request Body - Customer
                // missing".
                object value = dynamicContextProvider.Target.Data?[0]?.OutputValue;
                if (value == null)
                {
                    throw new LoggedException(inputName + " missing");
                }

                // The key must match the step's body input name: "Customer" for one object, "List
                // of Customer" for a list.
                string keyName = inputIsArray ? "List of " + inputType.Name : inputType.Name;

                stepData.Add(keyName, value);
            }

            if (method.Method == RestInputMethod2.Get && method.SerializeToQueryString)
            {
                Type inputType = TypeUtilities.FindTypeByFullName(method.QueryStringSerializeType, true);
                string inputName = "Query String - " + inputType.Name;

                DynamicObjectContextProvider dynamicContextProvider = providers != null
                    ? providers.OfType<DynamicObjectContextProvider>().FirstOrDefault()
                    : null;

                if (dynamicContextProvider == null)
                {
                    throw new LoggedException("Couldn't find context provider for request body");
                }

                // Same first-entry rule as the body. The label reads, for example, "Query String -
                // Filter missing".
                object value = dynamicContextProvider.Target.Data?[0]?.OutputValue;
                if (value == null)
                {
                    throw new LoggedException(inputName + " missing");
                }

                string keyName = inputType.Name;

                stepData.Add(keyName, value);
            }

            // The timeout entered in the test form replaces the step's default.
            methodStep.RequestTimeoutMs = methodTestData.Timeout;
            ResultData result = methodStep.Run(stepData);
            string title;
            string message;
            NotificationMessageType messageType;

            // Only the "Error" result path counts as failure. Every other path is reported as
            // success and reads the "Result" output.
            if (result.ResultPath == "Error")
            {
                title = "Error";
                messageType = NotificationMessageType.Error;
                message = (result["Full Error"] as string) ?? "No error details available";
            }
            else
            {
                title = "Success";
                messageType = NotificationMessageType.Information;

                object resultData = result["Result"];
                if (resultData == null)
                {
                    message = "(No output)";
                }
                else if (resultData is FileData)
                {
                    // Null contents count as 0 bytes.
                    message = string.Format("Got binary data ({0} bytes)", (resultData as FileData).Contents?.Length ?? 0);
                }
                else if (resultData is string)
                {
                    // HTML in a string response is encoded so the popup shows it as text.
                    if (StringUtils.ContainsHtml(resultData as string))
                    {
                        resultData = HttpUtility.HtmlEncode(resultData as string);
                    }

                    message = "Got response: " + (resultData as string);
                }
                else if (resultData.GetType().IsArray == true)
                {
                    // Arrays are labelled by element type, for example a Customer[] gives "Got
                    // list of Customer: " followed by its JSON.
                    message = "Got list of " + resultData.GetType().GetElementType().Name + ": " + JsonConvert.SerializeObject(resultData);
                }
                else
                {
                    message = "Got " + resultData.GetType().Name + ": " + JsonConvert.SerializeObject(resultData);
                }
            }

            // For example, 1,500 characters become the first 1,000 plus "...[truncated]", 1,014 in
            // all. The limit applies after HTML encoding, so encoded characters count toward it.
            if (message.Length > 1000)
            {
                message = message.Substring(0, 1000) + "...[truncated]";
            }

            // Sent under a system user context to the account of the root user context.
            NotificationService.Instance.SendPopupNotificationToAccount(
                new SystemUserContext(),
                UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                UserIdentifierType.AccountID,
                new ServiceLayer.Services.Notifications.NotificationMessage(title, message)
                {
                    NotificationMessageType = messageType,
                    PopupLocation = PopupLocation.Center,
                }
            );
        }

        internal IContextProvider GetMethodTestProvider()
        {
            // The form mirrors the inputs the flow step would ask for, taken from a step built for
            // this method's id.
            RestServiceMethodStep method = new RestServiceMethodStep(this.RestMethodId);
            // Each input goes to one place. Named special inputs only set flags on
            // RESTMethodTestData, and the callback supplies their values under the same names.
            // Other inputs whose short type name is "String" get an empty dictionary entry.
            // Remaining types get no field here; the body and query-string objects get providers
            // below.
            DataDescription[] inputs = method.InputData;

            // Text/string dictionary provider (non-specific)
            Dictionary<string, string> valuesDict = new Dictionary<string, string> { };

            // Strongly types provider (specific)
            RESTMethodTestData restTestData = new RESTMethodTestData()
            {
                RESTMethodId = this.RestMethodId,
                Timeout = method.RequestTimeoutMs
            };

            // Bind inputs into test data, for UI binding
            foreach (var input in inputs) // input = flow step's inputs, not method or service's
            {
                if (input.Name == "Binary Data")
                {
                    restTestData.GetFile = true;
                    continue;
                }

                if (input.Name == "OAuth Token")
                {
                    restTestData.GetOAuthToken = true;
                    continue;
                }

                // Username and Password become credential fields only when the effective auth is
                // Basic. Otherwise they fall through and are asked for as plain string values.
                if (input.Name == "Password" || input.Name == "Username")
                {
                    IRestServiceAuthConfig effectiveAuthConfig = this.OverrideAuthentication ? this : (IRestServiceAuthConfig)this.GetService();

                    if (effectiveAuthConfig.AuthType == RestServiceAuthType.Basic)
                    {
                        restTestData.GetBasicAuth = true;
                        continue;
                    }
                }

                if (input.Name == "Multipart Form Data")
                {
                    restTestData.GetMultiPartFormData = true;
                    continue;
                }

                // Other inputs are strings, or specific types (autobinding managed on return), thus dictionary-based
                if (input.Type.Name == typeof(string).Name)
                {
                    // Found a string-based input (other than binary data, oauth, password, or basic auth user)
                    valuesDict.Add(input.Name, "");
                }
            }

            // The callback finds each provider by type, taking the first match, so only one
            // provider of each kind is expected.
            BlenderContextProvider blender = new BlenderContextProvider();
            blender.AddProvider(new ReflectionContextProvider(restTestData));
            blender.AddProvider(new DictionaryContextProvider(valuesDict));

            if (this.Method != RestInputMethod2.Get && this.RequestBodyFormat == RestRequestBodyFormat.FromDataType)
            {
                Type dataType = GetInputDataType();
                // These labels must agree with the "Request Body - ..." names used in the
                // callback's missing-value message.
                DataDescription dataDescription = InputIsArrayIsVisible && InputIsArray
                    ? new DataDescription(dataType, "Request Body - " + dataType.Name + " List", true)
                    : new DataDescription(dataType, "Request Body - " + dataType.Name, false);
                dataDescription.Categories = new string[] { "Values" };

                DynamicObjectContextProvider requestBodyContextProvider = SelveNo.GetEditableDynamicObjectContextProvider(new DataDescription[] { dataDescription });
                blender.AddProvider(requestBodyContextProvider);
            }

            if (this.Method == RestInputMethod2.Get && this.SerializeToQueryString)
            {
                Type dataType = TypeUtilities.FindTypeByFullName(QueryStringSerializeType, true);
                DataDescription dataDescription = new DataDescription(dataType, "Query String - " + dataType.Name, false);
                dataDescription.Categories = new string[] { "Values" };

                DynamicObjectContextProvider requestBodyContextProvider = SelveNo.GetEditableDynamicObjectContextProvider(new DataDescription[] { dataDescription });
                blender.AddProvider(requestBodyContextProvider);
            }

            return blender;
        }

        // Action names are compared exactly. The "Delete Method" action added in GetActions has a
        // different name and stays visible.
        public bool ShowAction(IPlatformEntity entity, BaseActionType action)
        {
            // RESTMethods are best edited in a folder action
            if (action.Name == "Delete RESTMethod" || action.Name == "Move To")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exports the folder holding this method along with it
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // The entities argument is not used. A missing folder exports nothing extra instead of
            // throwing as GetService does.
            TorveNor.ServiceLayer.Services.Folder.Folder folder = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>().Fetch(this.EntityFolderID, false, false);
            if (folder == null)
            {
                return new IORMEntity[] { };
            }
            return new IORMEntity[] { folder };
        }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // Any stream without this value is marked for the upgrade, which BeforeSave carries
            // out.
            if (!stream.ContainsValue("upgradeForFormUrlEncoded"))
            {
                this.upgradeForFormUrlEncoded = true;
            }
            // All other values are restored only when the stream has RestMethodId. Within that,
            // each value is copied only if present, so an absent one keeps whatever the field
            // already held, for example expect100Continue's initial true.
            if (stream.ContainsValue("RestMethodId"))
            {
                // Fields are assigned directly rather than through the setters, so no
                // PropertyChanged events fire while reading.
                this.restMethodId = stream.GetValue<string>("RestMethodId");
                if (stream.ContainsValue("TokenEncodingType"))
                {
                    this.tokenEncodingType = stream.GetValue<TokenEncodingType>("TokenEncodingType");
                }
                if (stream.ContainsValue("OutputType"))
                {
                    this.outputType = stream.GetValue<RestOutputType2>("OutputType");
                }
                if (stream.ContainsValue("ResultDeserializationFormat"))
                {
                    this.resultDeserializationFormat = stream.GetValue<RestDeserializationFormat>("ResultDeserializationFormat");
                }
                if (stream.ContainsValue("AdditionalHeaders"))
                {
                    this.additionalHeaders = stream.GetValue<RestHttpHeader[]>("AdditionalHeaders");
                }
                if (stream.ContainsValue("BaseUrlSource"))
                {
                    this.baseUrlSource = stream.GetValue<RestMethodBaseUrlOverride>("BaseUrlSource");
                }
                if (stream.ContainsValue("AuthType"))
                {
                    this.authType = stream.GetValue<RestServiceAuthType>("AuthType");
                }
                if (stream.ContainsValue("CustomMethod"))
                {
                    this.customMethod = stream.GetValue<string>("CustomMethod");
                }
                if (stream.ContainsValue("CustomContentType"))
                {
                    this.customContentType = stream.GetValue<string>("CustomContentType");
                }
                if (stream.ContainsValue("RequestBodyDataTypeName"))
                {
                    this.requestBodyDataTypeName = stream.GetValue<string>("RequestBodyDataTypeName");
                }
                if (stream.ContainsValue("ResultDataTypeName"))
                {
                    this.resultDataTypeName = stream.GetValue<string>("ResultDataTypeName");
                }
                if (stream.ContainsValue("OutputFilename"))
                {
                    this.outputFilename = stream.GetValue<string>("OutputFilename");
                }
                if (stream.ContainsValue("StaticBaseUrl"))
                {
                    this.staticBaseUrl = stream.GetValue<string>("StaticBaseUrl");
                }
                if (stream.ContainsValue("Accept"))
                {
                    this.accept = stream.GetValue<string>("Accept");
                }
                if (stream.ContainsValue("Username"))
                {
                    this.username = stream.GetValue<string>("Username");
                }
                if (stream.ContainsValue("Password"))
                {
                    this.password = stream.GetValue<string>("Password");
                }
                if (stream.ContainsValue("CustomTagForAuthorizationHeader"))
                {
                    this.customTagForAuthorizationHeader = stream.GetValue<string>("CustomTagForAuthorizationHeader");
                }
                if (stream.ContainsValue("TokenId"))
                {
                    this.tokenId = stream.GetValue<string>("TokenId");
                }
                if (stream.ContainsValue("ConsumerKey"))
                {
                    this.consumerKey = stream.GetValue<string>("ConsumerKey");
                }
                if (stream.ContainsValue("InitialTokenData"))
                {
                    this.initialTokenData = stream.GetValue<string>("InitialTokenData");
                }
                if (stream.ContainsValue("PfxFilename"))
                {
                    this.pfxFilename = stream.GetValue<string>("PfxFilename");
                }
                if (stream.ContainsValue("PfxPassword"))
                {
                    this.pfxPassword = stream.GetValue<string>("PfxPassword");
                }
                if (stream.ContainsValue("InputIsArray"))
                {
                    this.inputIsArray = stream.GetValue<bool>("InputIsArray");
                }
                if (stream.ContainsValue("ResultIsArray"))
                {
                    this.resultIsArray = stream.GetValue<bool>("ResultIsArray");
                }
                if (stream.ContainsValue("ShowAdvanced"))
                {
                    this.showAdvanced = stream.GetValue<bool>("ShowAdvanced");
                }
                if (stream.ContainsValue("OverrideBaseUrl"))
                {
                    this.overrideBaseUrl = stream.GetValue<bool>("OverrideBaseUrl");
                }
                if (stream.ContainsValue("Expect100Continue"))
                {
                    this.expect100Continue = stream.GetValue<bool>("Expect100Continue");
                }
                if (stream.ContainsValue("OverrideAuthentication"))
                {
                    this.overrideAuthentication = stream.GetValue<bool>("OverrideAuthentication");
                }
                if (stream.ContainsValue("IgnoreCertificateErrors"))
                {
                    this.ignoreCertificateErrors = stream.GetValue<bool>("IgnoreCertificateErrors");
                }
                if (stream.ContainsValue("PreAuthenticateRequest"))
                {
                    this.preAuthenticateRequest = stream.GetValue<bool>("PreAuthenticateRequest");
                }
                if (stream.ContainsValue("UseStaticBasicCreds"))
                {
                    this.useStaticBasicCreds = stream.GetValue<bool>("UseStaticBasicCreds");
                }
                if (stream.ContainsValue("UseStaticTokenId"))
                {
                    this.useStaticTokenId = stream.GetValue<bool>("UseStaticTokenId");
                }
                if (stream.ContainsValue("UseCustomTagInAuthorizationHeader"))
                {
                    this.useCustomTagInAuthorizationHeader = stream.GetValue<bool>("UseCustomTagInAuthorizationHeader");
                }
                if (stream.ContainsValue("UseSignedOAuth1"))
                {
                    this.useSignedOAuth1 = stream.GetValue<bool>("UseSignedOAuth1");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        // Every setter passes its name explicitly. The CallerMemberName default only applies to a
        // call with no argument, which would not work for the cascaded notifications that name
        // other properties.
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
