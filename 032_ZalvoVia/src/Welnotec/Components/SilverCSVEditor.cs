/*
 * Connects a CSV file to an editable grid and back, using objects registered with
 * DynamicObjectContextProvider under ids packed into ValueObject as a '#'-separated string.
 * SetValue parses an incoming FileData into rows and columns, exposes them as
 * ConsumeDataReturnValue and registers them under the id from the third segment. GetValue goes the
 * other way: it reads the file object, the export format and the grid rows from the three
 * registered ids, rebuilds CSV text and wraps the bytes in a new FileData. Both methods do nothing
 * useful unless ValueObject is a string with at least three segments.
 */
using System.Collections.Generic;
using System.Text;
using NorbeTix.UI.Core.FormDesignerModel;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Excel;
using TorveNor.Data.DataTypes;
using CSVModifier.HelperClass;
using System;
using TorveNor.Design.ConfigurationStorage;

namespace Welnotec.Components
{
    public sealed class SilverCSVEditor : DataContentBase<object, FileData>
    {
        /// <summary>
        /// Passed to CSVHelper.GetRowsAndColumnsForCSV in SetValue to decide whether the first CSV
        /// row becomes column headers.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "First Row is Header", new string[] { "Header" })]
        public bool ShowHeaders
        {
            get
            {
                return showHeaders;
            }
            set
            {
                showHeaders = value;
                OnPropertyChanged("ShowHeaders");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Info Only", new string[] { "Data" })]
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }
            set
            {
                this.readOnly = value;
                OnPropertyChanged("ReadOnly");
            }
        }

        /// <summary>
        /// Sent to the client as an option; the grid's expected column count used for validation
        /// there.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Columns Expected", new string[] { "Validation" })]
        public int ColumnsExpected
        {
            get
            {
                return expectedColumns;
            }
            set
            {
                expectedColumns = value;
                OnPropertyChanged("ColumnsExpected");
            }
        }

        /// <summary>
        /// Restored by Read from the "ColumnsValidators" key and kept out of the property grid.
        /// </summary>
        [PropertyHidden]
        public List<ColumnValidator> ColValidators { get; set; } 

		[WritableValue]
		[PropertyClassification(2, "CSV File", new string[] { "Data" })]
		[PropertyHiddenByValueComparable("StaticInput", false, ComparisonType.Equals)]
		public override FileData DefaultValue
		{
			get
			{
				return base.DefaultValue;
			}
			set
			{
				base.DefaultValue = value;
			}
		}



        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        /// <summary>
        /// The base state is read first; a stream without validators yields an empty list rather
        /// than null.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            ColValidators = stream.GetValue("ColumnsValidators", new List<ColumnValidator>());
        }

        /// <summary>
        /// Key triggers are always turned off for this component and hidden from the grid.
        /// </summary>
        [PropertyHidden]
        public override bool ShowKeyTriggers
        {
            get
            {
                return false;
            }
        }

		protected override FileData GetValue()
		{
			// Anything other than a string id list, including null, produces no file.
			if (!(this.ValueObject is string))
				return null;

            // Segment 0 is the file object, 1 the export format and 2 the dictionary holding the
            // edited grid rows.
            string[] controlIDs = (this.ValueObject as string).Split('#');

            Dictionary<string, object> fileData = DynamicObjectContextProvider.GetRegisteredObject(controlIDs[2]) as Dictionary<string, object>;

            dynamic csvFileObject = DynamicObjectContextProvider.GetRegisteredObject(controlIDs[0]);
            object exportAs = DynamicObjectContextProvider.GetRegisteredObject(controlIDs[1]);
            // CSV is the default, so an unrecognised or null format such as "pdf" falls through
            // and still yields a .csv file.
            ExcelFileType returnType = ExcelFileType.CSV;
            string returnTypeExtention = ".csv";
            
            switch (exportAs as string)
            {
                case "csv":
                    returnType = ExcelFileType.CSV;
                    returnTypeExtention = ".csv";
                    break;
                case "excel_xls":
                    returnType = ExcelFileType.EXCEL_XLS;
                    returnTypeExtention = ".xls";
                    break;
                case "xlsx":
                    returnType = ExcelFileType.EXCEL_XLSX;
                    returnTypeExtention = ".xlsx";
                    break;
            }

            // A data dictionary without "GridRows" is treated as an empty grid.
            var gridRows = (fileData.ContainsKey("GridRows") ? fileData["GridRows"] as List<Dictionary<string, string>> : new List<Dictionary<string, string>>());
            string CSVData = string.Empty;
                //Helper function has changed CSVData's value with computed result.
                CSVData = CSVHelper.ParseDataAndCreateCSV(gridRows);
            
            //Converting CSV data ot specified returning type, and converting to byte[] to pass into FileData.
            byte[] convertedData = new byte[0];
            // Excel formats go through the Excel service with the current user's context; for
            // example "excel_xls" converts the CSV text into XLS bytes there.
            if (returnType != ExcelFileType.CSV)
            {
                ExcelServiceClient excelService = ServiceHolder.ExcelService;
                convertedData = excelService.CSVToExcel(ZalvoVia.Security.ContextHolder.GetCurrentUserContext(), CSVData, returnType);
            }
            else
            {
                // Plain CSV needs no service call and is encoded as UTF-8.
                convertedData = Encoding.UTF8.GetBytes(CSVData);
            }

            // The last built file is also kept in the file field.
            this.file = new FileData(csvFileObject, convertedData);
            return this.file;
		}

        protected override void SetValue(FileData value)
		{
			if (!(this.ValueObject is string))
				return;

            string[] controlIDs = (this.ValueObject as string).Split('#');
            // The value is converted for the client before its contents are split into rows and
            // columns.
            FileDataHelper.ConvertToClient(value);
            Dictionary<string, object> response = CSVHelper.GetRowsAndColumnsForCSV(value, this.showHeaders, ValueObject as string);
            ConsumeDataReturnValue = response;

            // The registration id drops the prefix, so "a#b#DynamicContextID_42" registers the
            // response under "42".
            string dynamicId = controlIDs[2].Replace("DynamicContextID_", "");
            // An earlier registration is removed first so the id always maps to the latest parsed
            // response.
            if (DynamicObjectContextProvider.IsRegistered(dynamicId))
            {
                DynamicObjectContextProvider.UnRegisterDynamicObjectContext(dynamicId);
            }
            DynamicObjectContextProvider.RegisterDynamicObjectContext(response, dynamicId);

        }


        private bool showHeaders;
        private int expectedColumns;
        private bool readOnly;
        private string cssClass;
        private FileData file;
		
    }
}
