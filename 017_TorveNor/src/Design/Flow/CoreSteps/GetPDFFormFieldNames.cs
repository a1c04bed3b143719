/*
 * Reads the form field names from a PDF file input and returns them as a string array under
 * "Fields" in the single "Done" outcome. The names come from PDFUtility.GetFieldNames; this class
 * adds only the input check and the packing of the output.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.Data;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|type_pdf.svg")]
    [AutoRegisterStep("Get PDF Form Field Names", "PDF File", typeof(FileData), false, "Data", "PDF")]
    public class GetPDFFormFieldNames : ISyncStep, IDataConsumer
    {
        private const string INPUT_PDF_FILE = "PDF File";
        private const string OUTPUT_FIELDS = "Fields";
        public OutcomeScenarioData[] OutcomeScenarios => new[]
        {
            new OutcomeScenarioData("Done", new []
            {
                new DataDescription(new QuameVex(typeof(string)), OUTPUT_FIELDS, true, true, true)
            })
        };

        /// <summary>
        /// Unlike steps that catch errors into a "Failed" outcome, this method throws when the
        /// input is absent or null, and the step declares no failure outcome of its own.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            if (!data.ContainsKey(INPUT_PDF_FILE) || data.Data[INPUT_PDF_FILE] == null)
            {
                throw new LoggedException("PDF File cannot be null.");
            }
            // ToArray materialises the sequence of names before it is stored as the output.
            var fieldNames = PDFUtility.GetFieldNames(data.Data[INPUT_PDF_FILE] as FileData).ToArray();
            
            var outputDictionary = new Dictionary<string, object>();
            outputDictionary.Add(OUTPUT_FIELDS, fieldNames);

            return new ResultData("Done", outputDictionary);
        }

        public DataDescription[] InputData => new []
        {
            new DataDescription(new QuameVex(typeof(FileData)), INPUT_PDF_FILE)
        };
    }
}
