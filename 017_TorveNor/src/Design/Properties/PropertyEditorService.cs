/*
 * Takes values from property editors, converts them into the form the edited property needs, and
 * writes them into an editing context. Most public methods end by wrapping the value in a DataPair
 * named "value" through GetDataPairObject and passing it to ContextProviderService.SetValue with
 * the caller's context id and property path. Some methods first fetch data from other services,
 * such as file references and report charts. Two methods open a nested editor by chaining
 * ContextProviderService calls, and ParseDateTime only checks text and writes nothing.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties.Internal;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.Service.Edit.InputData;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.Utilities;
using Welnotec.Components.Page.Charts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service;
using System.Globalization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor.Design.Properties
{
    
    [AutoRegisterService("PropertyEditorService", typeof(IPropertyEditorService))]
    [RegisterUser]
    public class PropertyEditorService : IPropertyEditorService
    {
        public static IPropertyEditorService Instance
        {
            get
            {
                // Resolves the service through ServicesHolder and supplies a factory that creates
                // a new PropertyEditorService.
                return TorveNor.Utilities.ServicesHolder.GetService<IPropertyEditorService>(() => { return new PropertyEditorService(); });
            }
        }
        
        /// <summary>
        /// Every submitted value is stored under the name "value", whatever its type.
        /// </summary>
        private DataPair GetDataPairObject(object outputValue)
        {
            return new DataPair() { Name = "value", OutputValue = outputValue };
        }

        private void SetValue(AbstractUserContext userContext, string editingContext, string[] path, DataPair dataPair)
        {
            ContextProviderService.Instance.SetValue(userContext, editingContext, path, dataPair);
        }

        public void SubmitStringArrayValue(AbstractUserContext userContext, string editingContext, string[] path, string[] selectedElements)
        {
            // A null selection is stored as an empty array, so this path never writes a null
            // value.
            var outputValue = selectedElements != null ? selectedElements : new string[] { };

            var dataPair = this.GetDataPairObject(outputValue);

            this.SetValue(userContext, editingContext, path, dataPair);
        }

        public void SubmitCharArrayValue(AbstractUserContext userContext, string editingContextId, string[] path, string value)
        {
            char[] charArray = value.ToCharArray();

            var dataPair = this.GetDataPairObject(charArray);

            this.SetValue(userContext, editingContextId, path, dataPair);
        }

        public void SubmitDateTimeValue(AbstractUserContext userContext, string editingContextId, string[] path, DateTime dateTimeValue)
        {
            SetDateTimeValue(userContext, editingContextId, path, dateTimeValue);
        }

        public void SubmitDateTimeValueAsString(AbstractUserContext userContext, string editingContextId, string[] path, string dateTimeValue)
        {
            SetDateTimeValue(userContext, editingContextId, path, dateTimeValue);
        }

        /// <summary>
        /// Starts from a DataPair holding null, so an input that is neither a DateTime nor a
        /// parseable string clears the value instead of leaving it unchanged.
        /// </summary>
        private void SetDateTimeValue(AbstractUserContext userContext, string editingContextId, string[] path, object dateTimeValue)
        {
            DateTime parsedDateTime;
            DataPair dataPairObject = this.GetDataPairObject(null);
            if (dateTimeValue is DateTime)
            {
                dataPairObject = this.GetDataPairObject(dateTimeValue);
            }
            else if (dateTimeValue is string && DateTime.TryParse(dateTimeValue as string, new CultureInfo("en-US"), DateTimeStyles.None, out parsedDateTime))
            {
                dataPairObject = this.GetDataPairObject(parsedDateTime);
            }
            SetValue(userContext, editingContextId, path, dataPairObject);
        }



        /// <summary>
        /// Validates date and time and returns result
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="dateText">Date + Time according to current culture format</param>
        /// <returns>Parsed date.</returns>
        public ParseDateTimeResult ParseDateTime(AbstractUserContext userContext, string dateText, string dateTimeFormat)
        {
            // Empty or whitespace-only text throws instead of returning an invalid result.
            if (string.IsNullOrWhiteSpace(dateText))
            {
                throw new ArgumentNullException(dateText);
            }

            if (string.IsNullOrWhiteSpace(dateTimeFormat))
            {
                // An empty format falls back to the helper's default format. The culture below
                // always comes from the current user.
                dateTimeFormat = CultureHelper.GetDateTimeFormat();
            }

            CultureInfo cultureInfo = CultureHelper.GetCurrentUserCulture();

            // Validate and process the non-empty value
            bool isValid;
            bool exact;

            ParseDateTimeResult result = new ParseDateTimeResult();
            DateTime? date = DateUtilities.ParseTextDate(null, dateText, out isValid, out exact, cultureInfo, dateTimeFormat);
            result.IsParsedExactly = exact;

            // Both the flag and a non-null date are required; otherwise IsValidInput stays false
            // and Value stays at its default.
            if (isValid && date != null)
            {
                result.Value = date.Value;
                result.IsValidInput = true;
            }

            return result;
        }

        public void UploadFileValue(AbstractUserContext userContext, string editingContextId, string[] path, string fileReferenceId)
        {
            var fileData = FileReferenceService.Instance.GetFileDataWithPath(userContext, fileReferenceId);
            
            // If the file data cannot be found, the method returns without writing, so the
            // property keeps its earlier value.
            if(fileData == null)
            {
                return;
            }
            var dataPair = this.GetDataPairObject(fileData);

            this.SetValue(userContext, editingContextId, path, dataPair);
        }

        public void PickMultiFileValue(AbstractUserContext userContext, string editingContextId, string[] path, string[] filesId)
        {
            List<FileData> fileDataList = new List<FileData>();
            foreach (var fileId in filesId)
            {
                var fileData = FileReferenceService.Instance.GetFileDataWithPath(userContext, fileId);
                // The resulting array has one entry for each id, in the same order as filesId.
                fileDataList.Add(fileData);
            }

            var dataPair = this.GetDataPairObject(fileDataList.ToArray());

            this.SetValue(userContext, editingContextId, path, dataPair);
        }

        public string SubmitFileReference(AbstractUserContext userContext, string editingContextId, string[] path, string fileReferenceId)
        {
            var fileData = FileReferenceService.Instance.GetFileDataWithPath(userContext, fileReferenceId);

            // Contents are read only after this conversion, and only the contents are stored, not
            // the FileData object.
            fileData.ConvertToServerValue();

            var dataPair = this.GetDataPairObject(fileData.Contents);

            this.SetValue(userContext, editingContextId, path, dataPair);

            // Returns a size label. Up to 10240 bytes it keeps two decimals: 5000 bytes gives
            // 4.8828 KB, shown as "4.88K". Above that it rounds to a whole number: 20480 bytes
            // gives "20K".
            float len = fileData.Length;
            float fSizeInKB = len / 1024.0f;
            if (len <= 10240)
            {
                return ((float)Math.Round(fSizeInKB, 2)).ToString() + "K";
            }
            else
            {
                return Math.Round(fSizeInKB).ToString() + "K";
            }
        }

        public void AddGroupNameToList(AbstractUserContext userContext, string editingContextId, string[] path, string[] groupListBoxText)
        {
            // Copies the names into a new array; like RemoveGroupNameFromList, this replaces the
            // whole stored list.
            List<string> groupList = new List<string>();

            foreach (var group in groupListBoxText)
            {
                groupList.Add(group);
            }

            var dataPair = this.GetDataPairObject(groupList.ToArray());

            this.SetValue(userContext, editingContextId, path, dataPair);
        }

        public void RemoveGroupNameFromList(AbstractUserContext userContext, string editingContextId, string[] path, string[] listBoxText)
        {
            var dataPair = this.GetDataPairObject(listBoxText);

            this.SetValue(userContext, editingContextId, path, dataPair);
        }

        public void SubmitChartSourcePickerEditorValue(AbstractUserContext userContext, string editingContextId, string[] path, string elementId, string sourceMode, string defaultSeries = null)
        {
            // matrixMode is true only when sourceMode parses and is Matrix; text that cannot be
            // parsed leaves foundMode null, so matrixMode is false.
            Enum.TryParse(typeof(ChartDataSourceMode), sourceMode, out var foundMode);
            var matrixMode = foundMode != null ? (ChartDataSourceMode)foundMode == ChartDataSourceMode.Matrix : false;

            // The first non-null source built from the report is used. An empty result makes
            // response null, and the report id and series are then left null.
            var response = (ReportViewService.Instance.BuildChartsSourcesFromReport(userContext, elementId, matrixMode) ?? new ChartSourceForTree[] { }).FirstOrDefault(er => er != null);

            var chartDataSource = new ChartDataSource()
            {
                Mode = (ChartDataSourceMode)Enum.Parse(typeof(ChartDataSourceMode), sourceMode),
                ReportId = response?.Id,
                Series = response?.Series,
                DefaultSeries = defaultSeries,
            };

            var dataPair = this.GetDataPairObject(chartDataSource);

            // Recorded before the value is written, and only when an element id was given.
            if (!string.IsNullOrEmpty(elementId))
                RecentPickedEntityService.Instance.AddMyRecentPickedEntity(userContext, elementId);
            this.SetValue(userContext, editingContextId, path, dataPair);
        }

        public void SubmitMergeTextEditorValue(AbstractUserContext userContext, string editingContextId, string[] path, string selectedvalue)
        {
            // Percent-escapes are decoded before storing; for example, "a%20b" is stored as "a b".
            selectedvalue = Uri.UnescapeDataString(selectedvalue);
            var dataPair = this.GetDataPairObject(selectedvalue);

            this.SetValue(userContext, editingContextId, path, dataPair);
        }

        public ValidationIssue[] SetNumericArrayValue(AbstractUserContext userContext, string editingContextId, string[] path, string[] value, NumericArrayEditorType NumericArrayType)
        {
            Array arrayValue = null;
            try
            {
                arrayValue = ParseNumericArrayEditorType(NumericArrayType, value);
            }
            catch (OverflowException)
            {
                // An overflow writes nothing and returns one Fatal issue whose path is the
                // segments joined with a backslash, for example ["A","B"] becomes "A\B".
                return new[] { new ValidationIssue(null, "Some value(s) exceeds maximum limit.", "", BreakLevel.Fatal, string.Join("\\", path)) };
            }

            var dataPair = this.GetDataPairObject(arrayValue);

            this.SetValue(userContext, editingContextId, path, dataPair);

            // An empty array means the value was written. An empty or null input is also written,
            // as a null array.
            return new ValidationIssue[] { };
        }

        private Array ParseNumericArrayEditorType(NumericArrayEditorType type, string[] txt)
        {
            // Null or empty input returns null, which clears the property.
            if (ArrayUtilities.IsEmpty(txt)) { return null; }

            var arraylist = new System.Collections.ArrayList();

            foreach (string s in txt)
            {
                double val = 0;
                // Text that fails to parse counts as 0, so "x" becomes a zero element instead of
                // an error.
                double.TryParse(s, out val);

                // Integer types are floored first, so 3.7 becomes 3. Byte is not floored:
                // Convert.ToByte rounds to nearest, so 3.7 becomes 4. A value outside a type's
                // range, such as 300 for Byte, raises the OverflowException caught by
                // SetNumericArrayValue.
                if (type == NumericArrayEditorType.ByteArray)
                    arraylist.Add(Convert.ToByte(val));
                else if (type == NumericArrayEditorType.Int16Array)
                    arraylist.Add(Convert.ToInt16(Math.Floor(val)));
                else if (type == NumericArrayEditorType.Int32Array)
                    arraylist.Add(Convert.ToInt32(Math.Floor(val)));
                else if (type == NumericArrayEditorType.Int64Array)
                    arraylist.Add(Convert.ToInt64(Math.Floor(val)));
                else if (type == NumericArrayEditorType.DoubleArray)
                    arraylist.Add(val);
                else if (type == NumericArrayEditorType.DecimalArray)
                    arraylist.Add(Convert.ToDecimal(val));
            }

            if (arraylist.Count > 0)
            {
                // The element type comes from the first item; all items share it because type is
                // fixed for the whole loop. An unmatched type adds nothing and returns null.
                var outputArray = Array.CreateInstance(arraylist[0].GetType(), arraylist.Count);
                Array.Copy(arraylist.ToArray(), outputArray, arraylist.Count);

                return outputArray;
            }

            return null;
        }

        public void SubmitTimeSpanValue(AbstractUserContext userContext, string editingContextId, string[] path, TimeSpan timeSpanValue)
        {
            var dataPair = this.GetDataPairObject(timeSpanValue);
            this.SetValue(userContext, editingContextId, path, dataPair);
        }

        public void SubmitDigitsEditorValue(AbstractUserContext userContext, string editingContext, string[] path, string value, NumericEditorType type, bool isnullableType = false)
        {
            object formatedValue;
            var editorType = NumericEditorAttribute.GetNumericType(type);

            // If the text does not parse as the editor's numeric type, nothing is written and the
            // old value remains.
            if (FormatUtilities.TryParseNumericType(editorType, value, out formatedValue, isnullableType))
            {
                var dataPair = this.GetDataPairObject(formatedValue);
                SetValue(userContext, editingContext, path, dataPair);
            }
        }

        public ContextProviderNode AddValueAndOpenEditor(AbstractUserContext userContext, string editingContextId, string[] path, string itemType)
        {
            // Each step needs the id returned by the one before: add the item and get its child
            // context, register an editor on that context, then return that editor's snapshot.
            var newContextId = ContextProviderService.Instance.AddValueAndCreateContext(userContext, editingContextId, path, itemType);
            var newEditorContextId = ContextProviderService.Instance.RegisterEditor(userContext, newContextId);
            return ContextProviderService.Instance.GetSnapshot(userContext, newEditorContextId);
        }

        public ContextProviderNode EditValueAndOpenEditor(AbstractUserContext userContext, string editingContextId, string[] path, int itemIndex)
        {
            // Same chain as AddValueAndOpenEditor, but opens the existing item at itemIndex
            // instead of adding one.
            var newContextId = ContextProviderService.Instance.CreateContextForPropertyWithIndex(userContext, editingContextId, path, itemIndex);
            var newEditorContextId = ContextProviderService.Instance.RegisterEditor(userContext, newContextId);
            return ContextProviderService.Instance.GetSnapshot(userContext, newEditorContextId);
        }

        public void RemoveDataDiagram(AbstractUserContext userContext, string editingContextId, string[] path, string diagramId)
        {
            DataDesignerSurface dataSurface;
            // If the current value is not a DataDesignerSurface, the method starts from a new
            // empty surface.
            DataDesignerSurface tmpSurface = ContextProviderService.Instance.GetPartialSnapshot(UserContextHolder.GetCurrent(), editingContextId, path).Value.OutputValue as DataDesignerSurface;

            if (tmpSurface != null)
                dataSurface = tmpSurface.Clone();
            else
                dataSurface = new DataDesignerSurface();

            // The deletion is applied to the clone or new surface, and the result is written back
            // as the whole value of the property.
            dataSurface.DeleteDiagram(diagramId);

            ContextProviderService.Instance.SetValue(UserContextHolder.GetCurrent(), editingContextId, path, new DataPair() { Name = "value", OutputValue = dataSurface });
        }
    }
}
