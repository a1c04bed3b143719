/*
 * Reads the values of a PDF's form fields and passes them on as the step's output data. A sample
 * PDF set in the designer is scanned in the PrototypePdf setter to build the PdfFields placeholder
 * list. That list decides the outputs declared for the single "Done" outcome and the field names
 * requested at run time. At run time the values are read from the "PDF File" input, not from the
 * sample, so the sample only decides which names are looked up.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
    [AutoRegisterStep("Get PDF Form Fields", "PDF File", typeof(FileData), false, "Data", "PDF")]
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|type_pdf.svg")]
    public class GetPDFFormFields : ISyncStep, IStep, IDataProducer, IFlowEntity, IDataConsumer, INotifyPropertyChanged
    {
        #region Persisted Properties

        /// <summary>
        /// The sample PDF is used only in the designer to derive pdfFields; Run never reads it.
        /// </summary>
        [WritableValue]
        private FileData prototypePDF = null;

        [PropertyClassification(0, "PDF File Example", new[] { "Configuration" })]
        public FileData PrototypePdf
        {
            get { return prototypePDF; }
            set
            {
                prototypePDF = value;

                // A FileData with null Contents counts as no file, so the field list becomes empty
                // instead of being parsed.
                if (prototypePDF != null && prototypePDF.Contents != null)
                {
                    // Each field description from the sample becomes a placeholder with the same
                    // name, list flag, nullability and type, and this replaces any earlier edits
                    // to PdfFields.
                    pdfFields = Utilities.Data.PDFUtility
                        .GetPdfFieldsDataDescriptions(prototypePDF)
                        .Select(dd => new PlaceholderData(dd.Name, dd.IsList, dd.CanBeNull, dd.Type))
                        .ToArray();
                }
                else
                {
                    pdfFields = new PlaceholderData[] { };
                }

                // Changing the sample rewrites PdfFields and so the outputs listed in
                // OutcomeScenarios, which is why all three names are announced.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PdfFields"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PrototypePdf"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("OutcomeScenarios"));
                }
            }
        }
        
        [WritableValue]
        private PlaceholderData[] pdfFields;

        [PropertyClassification(1, "PDF Fields Definitions", new[] { "Configuration" })]
        [NullRule]
        public PlaceholderData[] PdfFields
        {
            get { return pdfFields; }
            set
            {
                // Setting the list directly changes the declared outputs, so OutcomeScenarios is
                // announced as well; PrototypePdf stays as it was.
                pdfFields = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PdfFields"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("OutcomeScenarios"));
                }
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no fields, "Done" carries no data; otherwise there is one output per placeholder,
        /// e.g. fields "Name" and "Date" give two outputs with those names.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios => (this.PdfFields == null || this.PdfFields.Length == 0)
            ? new[] { new OutcomeScenarioData("Done") }
            : new[] { new OutcomeScenarioData("Done", this.GetDataDescriptionsFromPlaceholders()) };

        private DataDescription[] GetDataDescriptionsFromPlaceholders()
        {
            List<DataDescription> dataDescriptions = new List<DataDescription>();

            // Outputs keep the order of PdfFields.
            foreach(PlaceholderData placeholder in this.PdfFields)
            {
                dataDescriptions.Add(placeholder.ToDataDescription());
            }

            return dataDescriptions.ToArray();
        }

        public ResultData Run(StepStartData data)
        {
            // A null or empty field list returns straight away, so the input file is never opened.
            if (this.PdfFields == null || this.PdfFields.Length == 0)
            {
                return new ResultData("Done");
            }

            // Only the configured placeholder names are requested, and the returned dictionary
            // becomes the outcome data as it is.
            Dictionary<string, object> pdfValues = Utilities.Data.PDFUtility.GetFieldValuesFromPDF(
                data.Data["PDF File"] as FileData, 
                this.PdfFields.Select(pf => pf.DataName).ToArray());

            return new ResultData("Done", pdfValues);
        }

        #region Mapping
        /// <summary>
        /// The one input is the PDF to read at run time, under the same "PDF File" key that Run
        /// looks up.
        /// </summary>
        public DataDescription[] InputData => new DataDescription[] {
            new DataDescription(new QuameVex(typeof(FileData)), "PDF File") };

        #endregion
    }
}
