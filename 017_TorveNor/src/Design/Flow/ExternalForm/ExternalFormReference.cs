/*
 * Folder entity describing a form hosted outside the platform. It records the form's URL or the
 * source of that URL, how the return URL and callback are passed, whether the form opens in a new
 * window, and its data parameters and outcomes. The scalar settings are ORM fields on the
 * external_form_reference row. The data parameters and outcomes are child rows linked by the
 * external_form_reference_id column, and each set is loaded the first time its property is read.
 * Every property is also a data member and a property-grid entry, ordered 0 to 8 under Form.
 * GetValidationIssues checks a reference before it is used.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.ExternalForm
{
    /// <summary>
    /// A form kept outside the platform, stored in a folder: where it is found, the data it is
    /// sent and the outcomes it can complete with. ExternalFormReferenceStep shows it in a flow.
    /// </summary>
    [DataContract]
    [ORMEntity("external_form_reference")]
    [Exportable]
    [Writable]
    public class ExternalFormReference : AbstractFolderEntity, IValidationSource
    {
        /// <summary>
        /// The flow constant that holds the URL of a reference whose URL source is FlowConstant is
        /// named by this prefix and the reference's name.
        /// </summary>
        public const string EXTERNAL_FORM_REFERENCE_CONSTANT_PREFIX = "ExternalForm_";

        /// <summary>
        /// Primary key of the row; it is hidden in the property grid.
        /// </summary>
        [ORMPrimaryKeyField]
        private string externalFormReferenceId;

        [WritableValue]
        [ORMField]
        private string url;

        /// <summary>
        /// When the source is Specified, GetValidationIssues requires Url to be filled in.
        /// </summary>
        [WritableValue]
        [ORMField]
        private UrlSource urlSource;

        [WritableValue]
        [ORMField]
        private ReturnUrlType returnUrlType;

        [WritableValue]
        [ORMField]
        private bool setCustomCallbackParamName;

        [WritableValue]
        [ORMField]
        private bool urlEncodeCallbackURL;

        [WritableValue]
        [ORMField]
        private bool openInNewWindow;

        [WritableValue]
        [ORMField]
        private string serviceName;

        /// <summary>
        /// Both relationships link their child rows to this entity through the
        /// external_form_reference_id column, and each is fetched on the first read of its
        /// property.
        /// </summary>
        private ORMOneToManyRelationship<ExternalFormReferenceDataParameter> data = new ORMOneToManyRelationship<ExternalFormReferenceDataParameter>("external_form_reference_id", false);

        private ORMOneToManyRelationship<ExternalFormReferenceOutcome> outcomes = new ORMOneToManyRelationship<ExternalFormReferenceOutcome>("external_form_reference_id", false);

        [PropertyHidden]
        [DataMember]
        public string ExternalFormReferenceId
        {
            get { return externalFormReferenceId; }
            set { externalFormReferenceId = value; }
        }

        [DataMember]
        [PropertyClassification(0, "Url Source", "Form")]
        public UrlSource UrlSource
        {
            get { return urlSource; }
            set { urlSource = value; }
        }

        [DataMember]
        [PropertyClassification(1, "Url", "Form")]
        [PropertyHiddenByValue("UrlSource", UrlSource.Specified, false)]
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        [DataMember]
        [PropertyClassification(2, "Return Url Type", "Form")]
        public ReturnUrlType ReturnUrlType
        {
            get { return returnUrlType; }
            set { returnUrlType = value; }
        }

        [DataMember]
        [PropertyClassification(3, "Set Custom Callback Parameter Name", "Form")]
        public bool SetCustomCallbackParamName
        {
            get { return setCustomCallbackParamName; }
            set { setCustomCallbackParamName = value; }
        }

        [DataMember]
        [PropertyClassification(4, "URL Encode Callback URL", "Form")]
        public bool URLEncodeCallbackURL
        {
            get { return urlEncodeCallbackURL; }
            set { urlEncodeCallbackURL = value; }
        }

        [DataMember]
        [PropertyClassification(5, "Open In New Window", "Form")]
        public bool OpenInNewWindow
        {
            get { return openInNewWindow; }
            set { openInNewWindow = value; }
        }

        [DataMember]
        [PropertyClassification(6, "Service Name", "Form")]
        public string ServiceName
        {
            get { return serviceName; }
            set { serviceName = value; }
        }

        [DataMember]
        [WritableValue]
        [PropertyClassification(7, "Data", "Form")]
        public ExternalFormReferenceDataParameter[] Data
        {
            get
            {
                // Fetch runs only on the first read; later reads return the items already held.
                if (!data.WasFetched())
                    data.Fetch();
                return data.Items;
            }
            set { data.Items = value; }
        }

        [DataMember]
        [WritableValue]
        [PropertyClassification(8, "Outcomes", "Form")]
        public ExternalFormReferenceOutcome[] Outcomes
        {
            get
            {
                // GetValidationIssues reads this property, so validating a reference can trigger
                // the fetch of its outcomes.
                if (!outcomes.WasFetched())
                    outcomes.Fetch();
                return outcomes.Items;
            }
            set { outcomes.Items = value; }
        }

        /// <summary>
        /// A reference needs a name and at least one outcome, and a specified URL source needs the
        /// URL.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // A missing name is fatal, because the name also forms part of the flow-constant name.
            if (string.IsNullOrEmpty(EntityName))
            {
                issues.Add(new ValidationIssue(this, "Name must be specified", "", BreakLevel.Fatal, "EntityName"));
            }
            // Other URL sources skip this check, since they take the URL from somewhere other than
            // Url.
            if (UrlSource == UrlSource.Specified && string.IsNullOrEmpty(Url))
            {
                issues.Add(new ValidationIssue(this, "Url must be specified", "", BreakLevel.Fatal, "Url"));
            }
            // A reference with no outcomes is only reported at Warning level, so it passes the
            // fatal checks.
            if (Outcomes == null || Outcomes.Length == 0)
            {
                issues.Add(new ValidationIssue(this, "No outcomes defined", "", BreakLevel.Warning, "Outcomes"));
            }
            return issues.ToArray();
        }
    }
}
