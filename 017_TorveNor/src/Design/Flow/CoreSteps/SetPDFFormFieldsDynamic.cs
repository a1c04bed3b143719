/*
 * Fills a PDF's form fields from a list of name/value pairs supplied at run time, so the fields
 * need not be known in the designer. Run checks that both inputs are present and not null, then
 * asks the PDF utility for the file's field names. It writes each field that has a pair with a
 * matching name and ignores pairs that name no field. The input PDF and the output PDF share the
 * key "PDF File".
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.CoreSteps
{
    [AutoRegisterStep("Set PDF Form Fields Dynamic", "Data", "PDF")]
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|type_pdf.svg")]
    public class SetPDFFormFieldsDynamic : ISyncStep, IStep, IDataProducer, IFlowEntity, IDataConsumer   
    {
        #region Input / Output Port Names

        private const string INPUT_FIELD_DATA = "Field Data";
        private const string INPUT_PDF_FILE = "PDF File";

        /// <summary>
        /// The outcome uses the same port name as the input PDF.
        /// </summary>
        private const string OUTPUT_PDF_FILE = "PDF File";

        #endregion

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<DataDescription> data = new List<DataDescription>();
                data.Add(new DataDescription(new QuameVex(typeof(FileData)), OUTPUT_PDF_FILE));

                return new[] { new OutcomeScenarioData("Done", data.ToArray()) };
            }
        }

        public ResultData Run(StepStartData data)
        {
            Dictionary<string, object> returnedData = new Dictionary<string, object>();
            // A missing or null input stops the step with an exception, because only a "Done"
            // outcome is declared here.
            if(!data.ContainsKey(INPUT_PDF_FILE) || data.Data[INPUT_PDF_FILE] == null)
            {
                throw new LoggedException("PDF File cannot be null.");
            }
            if (!data.ContainsKey(INPUT_FIELD_DATA) || data.Data[INPUT_FIELD_DATA] == null)
            {
                throw new LoggedException("Field Data cannot be null.");
            }

            FileData pdfFile = data.Data[INPUT_PDF_FILE] as FileData;
            // This is a direct cast, so a value of another type throws InvalidCastException
            // instead of becoming null.
            DataPair[] fieldData = (DataPair[])data.Data[INPUT_FIELD_DATA];

            Dictionary<string, object> dataParams = new Dictionary<string, object>();

            // Getting all field names in case input data are not populated
            string[] fieldNames = Utilities.Data.PDFUtility.GetFieldNames(pdfFile);
            // Looping over the PDF's own names means only fields that exist get written; with
            // duplicate pair names FirstOrDefault takes the first, e.g. pairs (A,1) and (A,2) set
            // A to 1.
            for (int i = 0; i < fieldNames.Length; i++)
            {
                var fieldName = fieldNames[i];
                var field = fieldData.FirstOrDefault(m => m.Name == fieldName);
                if (field != null)
                {
                    dataParams[fieldName] = field.OutputValue;
                }
            }

            // When no pair matches, the input FileData is returned unchanged.
            var file = dataParams.Count > 0
                ? Utilities.Data.PDFUtility.SetFieldValuesOnPDF(pdfFile, dataParams)
                : pdfFile;

            returnedData[OUTPUT_PDF_FILE] = file;
            return new ResultData("Done", returnedData);
        }
        
        #region Mapping
        public DataDescription[] InputData
        {
            get
            {
                // Field Data is declared as a list of DataPair and PDF File as a single FileData
                // that cannot be null.
                return new[]
                {
                    new DataDescription(new QuameVex(typeof(DataPair)), INPUT_FIELD_DATA, true, false, false),
                    new DataDescription(new QuameVex(typeof(FileData)), INPUT_PDF_FILE, isList: false, canBeNull: false)
                };
            }

        }
        #endregion
    }

}
