/*
 * Defines a stored, exportable configuration entity that describes one call to an external REST
 * service, and a small data contract that holds a service name and a parent folder id. ORM
 * attributes map each private field to storage, and public properties expose the fields to a
 * property editor; their attributes set the category, the order and when a property is hidden,
 * based on other properties' values. Most setters raise PropertyChanged so the editor can check
 * visibility again. A few setters keep pairs of flags consistent: raw output clears the output
 * type, basic and Windows auth exclude each other, and turning OAuth off clears the custom-tag
 * flag. Output values and headers live in one-to-many relationships. Save and Read write and read
 * them in the import/export stream as numbered serialized entries, and GetValidationIssues reports
 * fatal setup problems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;


namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    /// <summary>
    /// Entity keyed by restServiceId. The three CategoryClassification attributes declare the
    /// editor categories "Service Definition", "Service Definition [Advanced]" and "OAuth", with
    /// orders 0, 10 and 20. The properties below place themselves in these categories.
    /// </summary>
    [Obsolete]
    [Writable]
    [ORMEntity]
    [DataContract]
    [Exportable]
    [CategoryClassification(0, new String[] { "Service Definition" })]
    [CategoryClassification(10, new String[] { "Service Definition [Advanced]" })]
    [CategoryClassification(20, new String[] { "OAuth" })]
    public class RESTServiceReference : AbstractFolderEntity, IWritable, System.ComponentModel.INotifyPropertyChanged, IValidationSource
    {
        // Primary key, exposed through the hidden RestServiceId property. GetCopyForEditing gives
        // each copy a fresh Guid string here so the copy does not collide with the original's key.
        [ORMPrimaryKeyField]
        [WritableValue]
        private String restServiceId;

        // Holds the endpoint URL, which may contain {Name} tokens (see Note). It is stored in a
        // 2048-length column through the fixed-length string converter. Validation rejects an
        // empty value or any space.
        [ORMField(2048, typeof(FixedLengthStringFieldConverter))]
        [WritableValue]
        private String restServiceURL;

        // Defaults to true, so a new reference outputs the raw result. Only the OutputRawResult
        // setter resets outputType; this initializer does not.
        [ORMField]
        [WritableValue]
        private bool outputRawResult = true;

        [ORMField]
        [WritableValue]
        private string fileName;

        // Request body text, stored in a 4000-length column. The editor hides it when InputMethod
        // is Get.
        [ORMField(4000, typeof(FixedLengthStringFieldConverter))]
        [WritableValue]
        private String postData;

        [ORMField]
        [WritableValue]
        private RestOutputType outputType;

        [ORMField]
        [WritableValue]
        private RestInputMethod inputMethod;

        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        private String customMethodText;

        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        private String customContentTypeText;

        // Stored under the column name "ignore_cert_errs" rather than a name derived from the
        // field.
        [ORMField("ignore_cert_errs")]
        [WritableValue]
        private bool ignoreServerCertificateErrors;

        [ORMField]
        [WritableValue]
        private RestContentType contentType;

        // Default classification for a new reference. It is stored XML-serialized, and
        // GetCopyForEditing clones the array so a copy never shares it with the original.
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        [WritableValue]
        private string[] propertyClassification = new String[] 
            { 
                "Integration", 
                "REST" 
            };

        [ORMField("show_advance")]
        [WritableValue]
        private bool showAdvanced;

        [ORMField("token_encode_type")]
        [WritableValue]
        private TokenEncodingType tokenEncodingType;

        [ORMField("timeout")]
        [WritableValue]
        private Int32 timeout;

        // Together with useWindowsAuth, this is kept mutually exclusive only by the two property
        // setters. Writing the field directly, as Read does for useWindowsAuth, does not clear the
        // other flag.
        [WritableValue]
        [ORMField]
        private Boolean useBasicAuthentication = false;

        [WritableValue]
        [ORMField]
        private Boolean useWindowsAuth = false;

        [WritableValue]
        [ORMField]
        private Boolean preAuthenticate = false;

        // When set false through UseOAuth, this also clears useCustomTagForAuthHead. The other
        // OAuth values are kept.
        [WritableValue]
        [ORMField]
        private Boolean useOAuthToken = false;

        [WritableValue]
        [ORMField]
        private Boolean useCustomTagForAuthHead = false;

        [WritableValue]
        [ORMField]
        private string customTagForAuthHead;

        [WritableValue]
        [ORMField]
        private Boolean useDirectSignedOauth1 = false;

        [WritableValue]
        [ORMField]
        private string consumerKey;

        [WritableValue]
        [ORMField]
        private string initialTokenData;

        [WritableValue]
        [ORMField]
        private string pfxFilename;

        // The matching PfxPassword property carries ExcludeInDescription, unlike the other OAuth
        // values.
        [WritableValue]
        [ORMField]
        private string pfxPassword;

        // Not an ORMField. The relationship links RestValueOutput rows through the
        // "rest_service_id" column, with DeleteOrphans set. Save and Read also carry its items
        // explicitly as numbered stream entries.
        private ORMOneToManyRelationship<RestValueOutput> outputValues =
            new ORMOneToManyRelationship<RestValueOutput>("rest_service_id", false) { DeleteOrphans = true };

        // Same relationship setup as outputValues, for the header rows shown under the advanced
        // category.
        private ORMOneToManyRelationship<RestHeaders> restHeaders =
            new ORMOneToManyRelationship<RestHeaders>("rest_service_id", false) { DeleteOrphans = true };

        // Overridden only to add editor metadata and the empty-string rule, and to raise a change
        // notification. Storage stays in the base class.
        [PropertyClassification(new String[] { "Service Definition" }, "Service Name", 0)]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule]
        public override String EntityName
        {
            get
            {
                return base.EntityName;
            }

            set
            {
                base.EntityName = value;
                OnPropertyChanged("EntityName");
            }
        }

        // Hidden from the editor. Unlike EntityName, it raises no change notification.
        [PropertyHidden]
        public override String EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }

            set
            {
                base.EntityDescription = value;
            }
        }

        // Hidden and without notification, because the key is not meant to be edited in the
        // property grid.
        [PropertyHidden]
        [DataMember]
        public String RestServiceId
        {
            get { return restServiceId; }
            set { restServiceId = value; }
        }

        [PropertyClassification(new String[] { "Service Definition" }, "Service URL", 1)]
        [DataMember]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule]
        public String RestServiceUrl
        {
            get { return restServiceURL; }
            set
            {
                restServiceURL = value;
                OnPropertyChanged("RestServiceUrl");
            }
        }

        // Read-only help text shown in the editor. The empty setter discards any value, which lets
        // GetCopyForEditing assign Note in its initializer without effect.
        [ReadonlyEditor]
        [PropertyClassification(new String[] { "Service Definition" }, "Note", 2)]
        public String Note
        {
            get { return "Use {} to set URL variables that will be flow inputs, like {PatientId}.  No spaces allowed."; }
            set { }
        }

        // Chooses how the values substituted for {} tokens in the URL are encoded. It raises no
        // change notification.
        [PropertyClassification(new String[] { "Service Definition" }, "Encoding Type for {} Values Above", 4)]
        [DataMember]
        [WritableValue]
        public TokenEncodingType TokenEncodingType
        {
            get { return tokenEncodingType; }
            set { tokenEncodingType = value; }
        }

        // Setting true also forces outputType to None. The field is written directly, so no
        // OutputType notification is raised. Setting false leaves outputType as it is. For
        // example: set true, then false, and OutputType reads None until a type is picked.
        [PropertyClassification(new String[] { "Service Definition" }, "Output Raw Value", 5)]
        [DataMember]
        public bool OutputRawResult
        {
            get { return outputRawResult; }
            set
            {
                outputRawResult = value;
                if (value)
                {
                    outputType = RestOutputType.None;
                }
                OnPropertyChanged("OutputRawResult");
            }
            
        }

        // Hidden in the editor while OutputRawResult is true. That setter keeps this value at None
        // in that state.
        [PropertyClassification(new String[] { "Service Definition" }, "Service Return Data Type", 6)]
        [DataMember]
        [PropertyHiddenByValue("OutputRawResult", true, true)]
        public RestOutputType OutputType
        {
            get { return outputType; }
            set
            { 
                outputType = value;
                OnPropertyChanged("OutputType");
            }
        }

        [PropertyClassification(new String[] { "Service Definition" }, "Service Input Method", 7)]
        [DataMember]
        public RestInputMethod InputMethod
        {
            get { return inputMethod; }
            set
            {
                inputMethod = value;
                OnPropertyChanged("InputMethod");
            }
        }
        
        [PropertyClassification(new String[] { "Service Definition" }, "Service Content Type", 8)]
        [DataMember]
        public RestContentType ContentType
        {
            get { return contentType; }
            set
            {
                contentType = value;
                OnPropertyChanged("ContentType");
            }
        }

        [PropertyClassification(new String[] { "Service Definition" }, "Property Classification", 9)]
        [DataMember]
        public String[] PropertyClassification
        {
            get { return propertyClassification; }
            set {
                propertyClassification = value;
                OnPropertyChanged("PropertyClassification");
            }
        }

        // Reads and writes the relationship's Items directly. Assigning replaces the whole set of
        // output values rather than merging.
        [PropertyClassification(new String[] { "Service Definition" }, "Output Values", 10)]
        [DataMember]
        public RestValueOutput[] OutputValues
        {
            get { return this.outputValues.Items; }
            set {
                this.outputValues.Items = value;
                OnPropertyChanged("OutputValues");
            }
        }

        // Carries two visibility conditions, on OutputRawResult and on OutputType being Binary.
        // GetValidationIssues requires a value whenever OutputType is Binary, whatever
        // OutputRawResult is.
        [PropertyClassification(new String[] { "Service Definition" }, "File Name For FileData", 11)]
        [PropertyHiddenByValue("OutputRawResult", true, true)]
        [PropertyHiddenByValue("OutputType", RestOutputType.Binary, false)]
        [DataMember]
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        // Hidden when InputMethod is Get, because the body text is used with the other methods.
        [PropertyClassification(new String[] { "Service Definition" }, "Data to send", 12)]
        [PropertyHiddenByValue("InputMethod", RestInputMethod.Get, true)]
        [DataMember]
        [LongTextPropertyEditor]
        public String PostData
        {
            get { return postData; }
            set { 
                postData = value;
                OnPropertyChanged("PostData");
            }
        }

        // Controls the visibility of every property in the advanced category, since each has a
        // PropertyHiddenByValue on ShowAdvanced. The notification lets the editor show or hide
        // them at once.
        [PropertyClassification(new String[] { "Service Definition" }, "Show Advanced Options", 13)]
        [DataMember]
        public bool ShowAdvanced
        {
            get { return showAdvanced; }
            set {
                showAdvanced = value;
                OnPropertyChanged("ShowAdvanced");
            }
        }

        // Raises no change notification, unlike most properties in the main category.
        [PropertyClassification(new String[] { "Service Definition [Advanced]" }, "Custom Input Method Text (POST, PATCH, DELETE, GET)", 2)]
        [DataMember]
        [PropertyHiddenByValue("ShowAdvanced", true, false)]
        public String CustomInputMethodText
        {
            get { return customMethodText; }
            set { customMethodText = value; }
        }

        [PropertyClassification(new String[] { "Service Definition [Advanced]" }, "Custom Content Type", 3)]
        [DataMember]
        [PropertyHiddenByValue("ShowAdvanced", true, false)]
        public String CustomContentTypeText
        {
            get { return customContentTypeText; }
            set { customContentTypeText = value; }
        }

        [PropertyClassification(new String[] { "Service Definition [Advanced]" }, "Rest Headers", 1)]
        [DataMember]
        [PropertyHiddenByValue("ShowAdvanced", true, false)]
        public RestHeaders[] RestHeaders
        {
            get { return restHeaders.Items; }
            set {
                restHeaders.Items = value;
                OnPropertyChanged("RestHeaders");
            }
        }

        // Auto-property that is mapped and written directly, with no backing field, so the ORM and
        // writable attributes sit on the property itself.
        [PropertyClassification(new String[]{"Service Definition [Advanced]"}, "Accept", 3)]
        [DataMember]
        [ORMField(typeof(KeyFieldConverter))]
        [PropertyHiddenByValue("ShowAdvanced", true, false)]
        [WritableValue]
        public String AcceptValue { get; set; }

        // Backed by ignoreServerCertificateErrors, which is stored as "ignore_cert_errs". It
        // raises no change notification.
        [PropertyClassification(new String[] { "Service Definition [Advanced]" }, "Ignore Server Certificate Errors", 5)]
        [DataMember]
        [PropertyHiddenByValue("ShowAdvanced", true, false)]
        [WritableValue]
        public bool IgnoreCertificateErrors { 
            get { return ignoreServerCertificateErrors; } 
            set { ignoreServerCertificateErrors = value; } 
        }

        // Setting true clears useWindowsAuth. Setting false leaves it alone. Both notifications
        // are raised because either flag may have changed, and each property's visibility depends
        // on the other. Example: Windows on, then Basic set true, gives Basic on and Windows off.
        [DataMember]
        [PropertyClassification(new String[] { "Service Definition" }, "Use Basic Authentication", 10)]
        [PropertyHiddenByValue("UseWindowsAuthentication", true, true)]
        public bool UseBasicAuthentication { 
            get { return useBasicAuthentication; }
            set { 
                useBasicAuthentication = value;
                if(useBasicAuthentication)
                {
                    this.useWindowsAuth = false;
                }
                OnPropertyChanged("UseWindowsAuthentication");
                OnPropertyChanged("UseBasicAuthentication");
            }
        }

        // Mirror of UseBasicAuthentication: setting true clears useBasicAuthentication and raises
        // both notifications.
        [DataMember]
        [PropertyClassification(new String[] { "Service Definition" }, "Use Windows Auth (Requires Advanced Setup)", 10)]
        [PropertyHiddenByValue("UseBasicAuthentication", true, true)]
        public bool UseWindowsAuthentication
        {
            get { return useWindowsAuth; }
            set
            {
                useWindowsAuth = value;
                if(useWindowsAuth)
                {
                    this.useBasicAuthentication = false;
                }

                OnPropertyChanged("UseWindowsAuthentication");
                OnPropertyChanged("UseBasicAuthentication");
            }
        }

        // Raises no change notification, since no other property's visibility depends on it.
        [DataMember]
        [PropertyClassification(new String[] { "Service Definition" }, "Pre Authenticate Request", 11)]
        public bool PreAuthenticateRequest
        {
            get { return preAuthenticate; }
            set {preAuthenticate = value; }
        }

        // Turning OAuth off also clears useCustomTagForAuthHead, which hides the custom-tag field.
        // The stored tag text, consumer key and PFX values are kept. Both notifications are
        // raised.
        [DataMember]
        [PropertyClassification(new String[] { "Service Definition" }, "Use OAuth", 11)]
        public bool UseOAuth
        {
            get { return useOAuthToken; }
            set
            {
                useOAuthToken = value;

                if (!useOAuthToken)
                {
                    useCustomTagForAuthHead = false;
                }

                OnPropertyChanged("UseOAuth");
                OnPropertyChanged("UseCustomTagInAuthorizationHeader");
            }
        }

        // Visible only while UseOAuth is true. It also notifies UseOAuth so both properties
        // refresh together.
        [DataMember]
        [PropertyHiddenByValue("UseOAuth", true, false)]
        [PropertyClassification(new String[] { "OAuth" }, "Use Custom Tag in Auth Header (OAuth is Default)", 75)]
        public bool UseCustomTagInAuthorizationHeader
        {
            get { return useCustomTagForAuthHead; }
            set
            {
                useCustomTagForAuthHead = value;
                OnPropertyChanged("UseCustomTagInAuthorizationHeader");
                OnPropertyChanged("UseOAuth");
            }
        }

        // Shown only while UseCustomTagInAuthorizationHeader is true. The value is kept when that
        // flag is cleared.
        [DataMember]
        [PropertyHiddenByValue("UseCustomTagInAuthorizationHeader", true, false)]
        [PropertyClassification(new String[] { "OAuth" }, "Custom Tag for Auth Header", 76)]
        public string CustomTagForAuthorizationHeader
        {
            get { return customTagForAuthHead; }
            set { customTagForAuthHead = value; }
        }

        // Hidden unless UseOAuth is true. When both flags are on, GetValidationIssues requires
        // ConsumerKey and PfxFilename.
        [DataMember]
        [PropertyClassification(new String[] { "OAuth" }, "Use Direct OAuth1 Signed Request", 110)]
        [BooleanPropertyHidden("UseOAuth", false)]
        public bool UseDirectSignedOauth1
        {
            get { return useDirectSignedOauth1; }
            set { 
                useDirectSignedOauth1 = value;
                OnPropertyChanged("UseDirectSignedOauth1");
            }
        }

        // Shown only when both UseOAuth and UseDirectSignedOauth1 are true. In that state an empty
        // value is a fatal validation issue.
        [DataMember]
        [PropertyClassification(new String[] { "OAuth" }, "Consumer Key", 120)]
        [BooleanPropertyHidden("UseOAuth", false)]
        [BooleanPropertyHidden("UseDirectSignedOauth1", false)]
        public string ConsumerKey
        {
            get { return consumerKey; }
            set {
                consumerKey = value;
                OnPropertyChanged("ConsumerKey");
            }
        }

        [DataMember]
        [PropertyClassification(new String[] { "OAuth" }, "Initial Token Data", 130)]
        [BooleanPropertyHidden("UseOAuth", false)]
        [BooleanPropertyHidden("UseDirectSignedOauth1", false)]
        public string InitialTokenData
        {
            get { return initialTokenData; }
            set {
                initialTokenData = value;
                OnPropertyChanged("InitialTokenData");
            }
        }

        // Shown only under signed OAuth1. An empty value in that state is a fatal validation
        // issue.
        [DataMember]
        [PropertyClassification(new String[] { "OAuth" }, "PFX Filename", 140)]
        [BooleanPropertyHidden("UseOAuth", false)]
        [BooleanPropertyHidden("UseDirectSignedOauth1", false)]
        public string PfxFilename
        {
            get { return pfxFilename; }
            set {
                pfxFilename = value;
                OnPropertyChanged("PfxFilename");
            }
        }

        [DataMember]
        [ExcludeInDescription]
        [PropertyClassification(new String[] { "OAuth" }, "PFX Password", 150)]
        [BooleanPropertyHidden("UseOAuth", false)]
        [BooleanPropertyHidden("UseDirectSignedOauth1", false)]
        public string PfxPassword
        {
            get { return pfxPassword; }
            set {
                pfxPassword = value;
                OnPropertyChanged("PfxPassword");
            }
        }

        // Ignores userContext and types and always returns two actions: edit this entity, and copy
        // it. The copy action builds its object with GetCopyForEditing and stores it with
        // SaveNewWebServiceReference.
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[]
            {
                new TorveNor.ServiceLayer.Actions.Common.EditEntityAction(typeof (RESTServiceReference), "Edit", ""),
                new TorveNor.ServiceLayer.Actions.Common.EditObjectAction(typeof (RESTServiceReference),
                    "Copy REST Service Reference", "", "", "Edit REST Service Reference", GetCopyForEditing,
                    SaveNewWebServiceReference)
            };
        }

        // Initializer assignments run in the order listed, and some setters change other flags.
        // OutputRawResult comes before OutputType, so the copied type is the final value.
        // UseCustomTagInAuthorizationHeader comes before UseOAuth, so a false UseOAuth clears it
        // as it does on the original. The name becomes "Copy of " plus the original, so "Orders"
        // becomes "Copy of Orders", in the same folder. OutputValues passes the original array,
        // while headers and classification are cloned. Array.Clone is shallow, so the header
        // objects are shared.
        private RESTServiceReference GetCopyForEditing()
        {
            return new RESTServiceReference()
            {
                AcceptValue = this.AcceptValue,
                ConsumerKey = this.ConsumerKey,
                ContentType = this.ContentType,
                CustomContentTypeText = this.CustomContentTypeText,
                CustomInputMethodText = this.CustomInputMethodText,
                CustomTagForAuthorizationHeader = this.CustomTagForAuthorizationHeader,
                EntityName = "Copy of " + this.EntityName,
                EntityFolderID = this.EntityFolderID,
                EntityDescription = this.EntityDescription,
                FileName = this.FileName,
                IgnoreCertificateErrors = this.IgnoreCertificateErrors,
                InitialTokenData = this.InitialTokenData,
                InputMethod = this.InputMethod,
                Note = this.Note,
                OutputRawResult = this.OutputRawResult,
                OutputType = this.OutputType,
                OutputValues = this.OutputValues,
                PfxFilename = this.PfxFilename,
                PfxPassword = this.PfxPassword,
                PostData = this.PostData,
                PreAuthenticateRequest = this.PreAuthenticateRequest,
                PropertyClassification = (string[]) this.PropertyClassification.Clone(),
                RestHeaders = (RestHeaders[]) this.RestHeaders.Clone(),
                RestServiceId = System.Guid.NewGuid().ToString(),
                RestServiceUrl = this.RestServiceUrl,
                ShowAdvanced = this.ShowAdvanced,
                TokenEncodingType = this.TokenEncodingType,
                UseBasicAuthentication = this.UseBasicAuthentication,
                UseCustomTagInAuthorizationHeader = this.UseCustomTagInAuthorizationHeader,
                UseDirectSignedOauth1 = this.UseDirectSignedOauth1,
                UseOAuth = this.UseOAuth,
                UseWindowsAuthentication = this.UseWindowsAuthentication
            };
        }

        // Stores only when obj is a RESTServiceReference. Any other object, or null, does nothing
        // because of the null-conditional call. userContext is unused.
        private void SaveNewWebServiceReference(AbstractUserContext userContext, Object obj)
        {
            (obj as RESTServiceReference)?.Store();
        }

        // Runs base.Read first, then rebuilds output values and headers from the keys that Save
        // writes. Entries are numbered from 1 up to the stored count. A missing or null entry is
        // skipped, so the result can be shorter than the count: with count 3 and entry 2 absent,
        // two items remain. When a count key is absent, the relationship is left unchanged.
        public override void Read(ReadStream stream)
        {
            base.Read(stream);

            if (stream.ContainsValue("outputValues_Count"))
            {
                List<RestValueOutput> outputList = new List<RestValueOutput>();
                for (int i = 0; i < stream.GetValue<Int32>("outputValues_Count")
    ; i++)
                {
                    if (stream.ContainsValue(String.Format("outputValues_{0}", i + 1)) == false || stream.GetValue<byte[]>(String.Format("outputValues_{0}", i + 1)) == null)
                        continue;

                    // The "as" cast yields null for a deserialized object of another type, and
                    // that null is still added to the list.
                    outputList.Add(ObjectGraphSerializer.Deserialize(
                        stream.GetValue<byte[]>(String.Format("outputValues_{0}", i + 1)), DataGraph.ReferenceUpdatePolicy.Inherit) as RestValueOutput);
                }
                this.outputValues.Items = outputList.ToArray();
            }

            if (stream.ContainsValue("restHeaders_Count"))
            {
                List<RestHeaders> restHeadersList = new List<RestHeaders>();
                for (int i = 0; i < stream.GetValue<Int32>("restHeaders_Count")
    ; i++)
                {
                    // Same skip rule as the output values: an absent or null entry is left out
                    // rather than kept as a null item.
                    if (stream.ContainsValue(String.Format("restHeaders_{0}", i + 1)) == false || stream.GetValue<byte[]>(String.Format("restHeaders_{0}", i + 1)) == null)
                        continue;

                    restHeadersList.Add(ObjectGraphSerializer.Deserialize(
                        stream.GetValue<byte[]>(String.Format("restHeaders_{0}", i + 1)), DataGraph.ReferenceUpdatePolicy.Inherit) as RestHeaders);
                }
                this.restHeaders.Items = restHeadersList.ToArray();
            }

            // Overwrites whatever base.Read set for this flag. The field is written directly, so
            // useBasicAuthentication is not cleared.
            if (stream.ContainsValue("useWindowsAuthentication"))
            {
                useWindowsAuth = stream.GetValue<bool>("useWindowsAuthentication");
            }

            // Maps an optional boolean key onto the encoding type: true gives URLEscaped, false
            // gives URLEncoded. When the key is absent, the value from base.Read stays.
            if (stream.ContainsValue("useEscapeNotEncode"))
            {
                if (stream.GetValue<bool>("useEscapeNotEncode"))
                    this.tokenEncodingType = TokenEncodingType.URLEscaped;
                else
                    this.tokenEncodingType = TokenEncodingType.URLEncoded;
            }

        }

        // Calls base.Save first, then writes each relationship as a count plus 1-based numbered
        // serialized entries, which Read expects. An empty list writes no count key, so reading
        // that stream back leaves the list as it was.
        public override void Save(WriteStream stream)
        {
            base.Save(stream);

            if (outputValues != null && outputValues.Items.Any())
            {
                stream.Add("outputValues_Count", outputValues.Items.Count());
                for (int i = 0; i < outputValues.Items.Count(); i++)
                {
                    stream.Add(String.Format("outputValues_{0}", i + 1), ObjectGraphSerializer.Serialize(outputValues.Items[i]));
                }
            }

            if (restHeaders != null && restHeaders.Items.Any())
            {
                stream.Add("restHeaders_Count", restHeaders.Items.Count());
                for (int i = 0; i < restHeaders.Items.Count(); i++)
                {
                    stream.Add(String.Format("restHeaders_{0}", i + 1), ObjectGraphSerializer.Serialize(restHeaders.Items[i]));
                }
            }
        }

        // Returns null rather than an empty array.
        public String[] GetParameterNames()
        {
            return null;
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        // Raises PropertyChanged with the given name when any handler is attached. Setters call it
        // after changing fields, sometimes for several names.
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(
                    propertyName));
            }
        }

        #endregion

        #region IValidationSource Members


        public ValidationIssue[] GetValidationIssues()
        {
            var validationIssues = new List<ValidationIssue>();

            // Checks OutputType alone. A Binary type with an empty FileName is reported even while
            // OutputRawResult hides the field.
            if (this.OutputType == RestOutputType.Binary && String.IsNullOrEmpty(this.FileName))
            {
                validationIssues.Add(new ValidationIssue(this, "File name is required", "File name is required", BreakLevel.Fatal, "FileName"));
            }

            //don't allow spaces because it causes request to break when it replaces parameters and creates http requests
            if (String.IsNullOrEmpty(restServiceURL))
            {
                validationIssues.Add(new ValidationIssue(this, "URL is Required", "You must provide a URL for the REST service", BreakLevel.Fatal, "RestServiceUrl"));
            }
            else if (restServiceURL.IndexOf(' ') > -1)
            {
                validationIssues.Add(new ValidationIssue(this, "URL or Tokens may not have spaces", "You may not use spaces in the URL or in the tokens that will become inputs to your flow steps.", BreakLevel.Fatal, "RestServiceUrl"));
            }

            // These checks run only when both OAuth flags are on. Their issues name no property,
            // unlike the earlier ones.
            if (UseOAuth && UseDirectSignedOauth1)
            {
                if (string.IsNullOrEmpty(ConsumerKey))
                {
                    validationIssues.Add(new ValidationIssue(this, "Consumer Key is missing", "", BreakLevel.Fatal));
                }

                if (string.IsNullOrEmpty(PfxFilename))
                {
                    validationIssues.Add(new ValidationIssue(this, "PFX filename is missing", "", BreakLevel.Fatal));
                }
            }

            return validationIssues.ToArray();
        }

        #endregion

        /// <summary>
        /// This function tells the import/export system what entities need to be exported
        /// along with an entity of this type.  This entity doesn't have any other subordinate entities.
        /// </summary>
        /// <param name="entities">The entities that are being exported, including this one</param>
        /// <returns>The entities that are subordinate to the ones passed in, and that the system should export</returns>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            return new IORMEntity[] { };
        }

        public override int GetImportOrder()
        {
            return 250;
        }
    }

    /// <summary>
    /// Data contract with a service name, checked by the empty-string rule, and a folder id hidden
    /// from the editor. The class carries ValidationRules so those rules apply to it.
    /// </summary>
    [DataContract]
    [ValidationRules]
    public class RESTServiceSetupData
    {
        [DataMember]
        [PropertyClassification(new String[] { "Service Definition" }, "Service Name", 0)]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule]
        public string ServiceName { get; set; }

        /// <summary>
        /// Hidden in the property editor but still a data member, so it is serialized with the
        /// name.
        /// </summary>
        [PropertyHidden]
        [DataMember]
        public string ParentFolderId { get; set; }

    }

}
