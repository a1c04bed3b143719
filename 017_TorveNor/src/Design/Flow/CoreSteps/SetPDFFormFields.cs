/*
 * Fills the form fields of a PDF with values from the flow and outputs the resulting file. As in
 * the reading step, a sample PDF set in the designer produces the PdfFields placeholder list, but
 * here each placeholder becomes an input in InputData instead of an output. At run time only
 * placeholders whose names are present in the input data are written. The target is the "PDF File"
 * input, or the stored sample when that input is null or not a FileData. The single "Done" outcome
 * carries the "PDF File" key.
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
    [AutoRegisterStep("Set PDF Form Fields", "Data", "PDF")]
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|type_pdf.svg")]
    public class SetPDFFormFields : ISyncStep, IStep, IDataProducer, IFlowEntity, IDataConsumer, INotifyPropertyChanged
    {
        #region Persisted Properties

        /// <summary>
        /// The sample plays two parts: it is the source of the field list and the fallback target
        /// in Run.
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

                // When the sample is cleared or has no contents, the earlier field list is left as
                // it is, so any placeholders already defined remain inputs.
                if (prototypePDF != null && prototypePDF.Contents != null)
                {
                    pdfFields = Utilities.Data.PDFUtility
                        .GetPdfFieldsDataDescriptions(prototypePDF)
                        .Select(dd => new PlaceholderData(dd.Name, dd.IsList, dd.CanBeNull, dd.Type))
                        .ToArray();
                }

                // InputData is announced because the field list decides the declared inputs.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PdfFields"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PrototypePdf"));

                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("InputData"));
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
                pdfFields = value;

                // Editing the placeholders directly changes the step's inputs, hence the InputData
                // notification.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PdfFields"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("InputData"));
                }
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The output does not depend on the field list: one FileData under "PDF File".
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<DataDescription> data = new List<DataDescription>();
                data.Add(new DataDescription(new QuameVex(typeof(FileData)), "PDF File"));

                return new[] { new OutcomeScenarioData("Done", data.ToArray()) };
            }
        }

        public ResultData Run(StepStartData data)
        {
            Dictionary<string, object> dataParams = new Dictionary<string, object>();
            // A null field list counts as empty, and placeholders whose names are missing from the
            // input data are left out of dataParams instead of being set to null.
            foreach (PlaceholderData pd in this.PdfFields ?? new PlaceholderData[] { })
            {
                if (data.Data.ContainsKey(pd.DataName))
                {
                    dataParams[pd.DataName] = data.Data[pd.DataName];
                }
            }

            // Use embedded PDF if not passed via data inputs
            var pdfFile = data.Data["PDF File"] as FileData ?? this.prototypePDF;

            // With nothing to write, the chosen FileData object is returned unchanged.
            var file = dataParams.Count > 0
                ? Utilities.Data.PDFUtility.SetFieldValuesOnPDF(pdfFile, dataParams)
                : pdfFile;

            var returnData = new Dictionary<string, object>();
            returnData["PDF File"] = file;

            return new ResultData("Done", returnData);
        }
        
        #region Mapping
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataDescriptions = new List<DataDescription>();

                // Field inputs come first, in PdfFields order, followed by the PDF itself.
                if (this.PdfFields != null)
                {
                    dataDescriptions.AddRange(
                        this.PdfFields.Select(ph => ph.ToDataDescription())
                    );
                }

                dataDescriptions.Add(new DataDescription(new QuameVex(typeof(FileData)), "PDF File"));

                return dataDescriptions.ToArray();
            }

        }
        #endregion
    }

}
