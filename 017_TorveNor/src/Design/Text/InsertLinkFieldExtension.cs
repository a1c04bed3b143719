/*
 * Builds an HTML anchor wrapped in a paragraph as the merge text for a text merge field. The title
 * and the URL each come either from a data field read through the owning TextMerge or from a fixed
 * value, chosen by a pair of boolean switches. Before encoding, the URL goes through a scheme
 * check, and a URL that fails it is replaced with an empty string.
 */
using System;
using System.Collections.Generic;
using System.Net;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Text
{

    public class InsertLinkFieldExtension : AbstractTextMergeFieldExtension
    {
        public override string Name
        {
            get { return "Insert Link"; }
        }

        public InsertLinkFieldExtension() { }

        private bool pickTitleFromData = true;
        private string linkTitleField;
        private string linkTitle;
        /// <summary>
        /// When true, GetMergeText reads the title from the data field named by LinkTitleField;
        /// when false it uses the fixed LinkTitle. The two title properties carry
        /// BooleanPropertyHidden keyed on opposite values of this switch.
        /// </summary>
        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "Pick Title From Data", 0)]
        public bool PickTitleFromData
        {
            get { return pickTitleFromData;  }

            set
            {
                pickTitleFromData = value;

                OnPropertyChanged("PickTitleFromData");
            }
        }

        [TextMergeFieldSelector(new[] {typeof(string)})]
        [WritableValue]
        [PropertyClassification(new[] {"Settings"}, "Link Title", 1)]
        [RequiredProperty("Link Title is required")]
        [BooleanPropertyHidden("PickTitleFromData", false)]
        public string LinkTitleField
        {
            get { return linkTitleField; }

            set
            {
                linkTitleField = value;

                OnPropertyChanged("LinkTitleField");
            }
        }

        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Link Title", 1)]
        [RequiredProperty("Link Title is required")]
        [BooleanPropertyHidden("PickTitleFromData", true)]
        public string LinkTitle
        {
            get { return this.linkTitle; }

            set
            {
                this.linkTitle = value;

                OnPropertyChanged("LinkTitle");
            }
        }

        private bool pickURLFromData = true;
        private string linkURLField;
        private string linkURL;
        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "Pick URL From Data", 0)]
        public bool PickURLFromData
        {
            get { return pickURLFromData; }

            set
            {
                pickURLFromData = value;

                OnPropertyChanged("PickURLFromData");
            }
        }

        [TextMergeFieldSelector(new[] { typeof(string) })]
        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Link URL", 1)]
        [RequiredProperty("Link URL is required")]
        [BooleanPropertyHidden("PickURLFromData", false)]
        public string LinkURLField
        {
            get { return linkURLField; }

            set
            {
                linkURLField = value;

                OnPropertyChanged("LinkURLField");
            }
        }

        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Link URL", 1)]
        [RequiredProperty("Link URL is required")]
        [BooleanPropertyHidden("PickURLFromData", true)]
        public string LinkURL
        {
            get { return this.linkURL; }

            set
            {
                this.linkURL = value;

                OnPropertyChanged("LinkURL");
            }
        }

        /// <summary>
        /// Looks up the value at key in the merge data through the owning TextMerge and converts it
        /// to a string. Returns null when the lookup fails, so a missing field gives a null title
        /// or URL.
        /// </summary>
        protected string GetText(string key, DataPair[] data)
        {
            string text = null;
            if (this.TextMerge.TryToGetDataFieldValue(data, key, out var fieldValue, true))
            {
                text = Convert.ToString(fieldValue);
            }

            return text;
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());

            // Only the data paths actually in use are checked against the string type; an empty
            // field name is not checked here.
            if(this.PickTitleFromData && !string.IsNullOrEmpty(this.LinkTitleField))
                issues.AddRange(this.GetValidationIssuesForDataPath(this.LinkTitleField, "LinkTitleField", new []{typeof(string)}));

            if (this.PickURLFromData && !string.IsNullOrEmpty(this.LinkURLField))
                issues.AddRange(this.GetValidationIssuesForDataPath(this.LinkURLField, "LinkURLField", new [] { typeof(string) }));

            return issues.ToArray();
        }

        public override string GetMergeText(DataPair[] data)
        {
            string titleText = this.PickTitleFromData ? this.GetText(this.LinkTitleField, data) : this.LinkTitle;
            string urlText = this.PickURLFromData ? this.GetText(this.LinkURLField, data) : this.LinkURL;

            // A URL rejected by IsAllowedLinkUrl becomes an empty href rather than being dropped,
            // so the anchor and title are still produced.
            if (!IsAllowedLinkUrl(urlText))
                urlText = string.Empty;

            // Encoding both values keeps quotes and angle brackets in them from ending the
            // single-quoted href attribute or the anchor element early.
            string encodedUrl = WebUtility.HtmlEncode(urlText);
            string encodedTitle = WebUtility.HtmlEncode(titleText);

            return StringUtils.WrapInHtmlParagraph($"<a href='{encodedUrl}'>{encodedTitle}</a>");
        }

        /// <summary>
        /// Returns true for null or empty input and for text with no scheme part, meaning it has no
        /// colon or has a '/', '?' or '#' before the first colon, as in '/a?b:c'. Otherwise the
        /// trimmed text must parse as an absolute URI whose scheme is http, https, mailto or ftp.
        /// For 'javascript:x' the colon at index 10 has no delimiter before it and the scheme is
        /// not in the list, so the result is false.
        /// </summary>
        private static bool IsAllowedLinkUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return true;

            int colon = url.IndexOf(':');
            int delimiter = url.IndexOfAny(new[] { '/', '?', '#' });
            if (colon < 0 || (delimiter >= 0 && delimiter < colon))
                return true;

            return Uri.TryCreate(url.Trim(), UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp
                    || uri.Scheme == Uri.UriSchemeHttps
                    || uri.Scheme == Uri.UriSchemeMailto
                    || uri.Scheme == Uri.UriSchemeFtp);
        }
    }
}
