/*
 * Produces a QR code image for a merge field from the text stored in the merge data under a
 * configured key. TextField holds that key. GetImage looks it up through GetText and passes the
 * text to QRCodeSteps.GenerateQRCode. GetValidationIssues adds a string-type data-path check for
 * the key to the base issues.
 */
namespace Decisions.QRCodes
{
    using System;
    using System.Collections.Generic;

    using TorveNor;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.Design.Text;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.Utilities.Data;

    public class GenerateQRCodeFieldExtension : AbstractImageMergeFieldExtension
    {
        private string textField;

        /// <summary>
        /// The output is always PNG. When the key is absent from the data, null text is passed to
        /// the generator.
        /// </summary>
        public override byte[] GetImage(DataPair[] data)
        {
            return QRCodeSteps.GenerateQRCode(this.GetText(this.TextField, data), ImageFormatTypes.PNG);
        }

        public override string Name => "Generate QR Code";

        [WritableValue]
        [PropertyClassification("Settings", "Text", 1)]
        [TextMergeFieldSelector(typeof(string))]
        [RequiredProperty("Text is required")]
        public virtual string TextField
        {
            get { return this.textField; }
            set
            {
                this.textField = value;
                this.OnPropertyChanged("TextField");
            }
        }

        /// <summary>
        /// Returns null only when the key is missing. A found value that is not a string (for
        /// example an int 5, or a null value, since the as cast yields null) throws, naming the
        /// key.
        /// </summary>
        private string GetText(string key, DataPair[] data)
        {
            if (DataUtilities.TryGetValue(data, key, out var val))
            {
                var stringVal = val as string;
                if (stringVal == null)
                {
                    throw new Exception(string.Format("'{0}' could not be converted to string", key));
                }

                return stringVal;
            }

            return null;
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            var list = new List<ValidationIssue>(base.GetValidationIssues());

            // An empty or null key skips the data-path check, so only the base class issues are
            // returned.
            if (!string.IsNullOrEmpty(this.TextField))
            {
                list.AddRange(this.GetValidationIssuesForDataPath(this.TextField, "TextField", typeof(string)));
            }

            return list.ToArray();
        }
    }
}
