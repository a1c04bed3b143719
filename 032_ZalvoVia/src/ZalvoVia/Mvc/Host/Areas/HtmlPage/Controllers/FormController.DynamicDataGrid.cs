/*
 * Controller actions let a browser-side dynamic data grid, checkbox list, date picker and CSV grid
 * keep their state in the server's dynamic object context store. Each update reads an object
 * registered under a context ID and changes it or selects from it. It then unregisters and
 * re-registers the result under that ID with its "DynamicContextID_" prefix removed, so the next
 * read sees the new value. Cell edits write into either DynamicObject data pairs or reflected
 * properties of the row object, and selection actions store a row id, a single element or a typed
 * subset array. The CSV actions load a file, record its name and type, build grid JSON with
 * validation results and store that JSON too.
 */
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Controllers;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using TorveNor.Utilities;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class FormController : DecisionsController
    {
        /// <summary>
        /// Applies one cell edit to the row array registered under contextIDForFormData and returns
        /// that array as JSON; when nothing is registered for that ID, no edit happens and the
        /// returned data is null.
        /// </summary>
        public JsonResult UpdateEditedCellValueDynamicDataGrid(string contextIDForFormData, string contextIDForProcessedData, string rowId, string colId, string colName, string newValue)
        {
            dynamic gridDataContext = DynamicObjectContextProvider.GetRegisteredObject(contextIDForFormData);
            dynamic processedData = DynamicObjectContextProvider.GetRegisteredObject(contextIDForProcessedData); //Now also saving processed data as it is causing problem if not saved, eg: get selected row data from grid, which is saved in context called DynamicProcessedData 

            if (gridDataContext != null)
            {
                // The cast does not copy the array, so edits made through context also show in
                // gridDataContext, which is what the response returns.
                object[] context = ((object[])(gridDataContext));


                // A positive rowId is treated as one-based and shifted to zero-based, so "3"
                // becomes "2"; "0" and negative values pass through unchanged, and non-numeric
                // text throws here.
                if (Convert.ToInt32(rowId) > 0)
                    rowId = (Convert.ToInt32(rowId) - 1).ToString();

                //After editing cell value, Get the object that has been edited
                int objNumber = -1;
                // rowId counts only non-null entries, so this loop maps it to a real array index:
                // for [a, null, b] and rowId "1", the second non-null entry b is found at index 2.
                for (int i = 0; i < context.Length; i++)
                {
                    if (context[i] != null)
                    {
                        objNumber = objNumber + 1;
                        if (objNumber.ToString().Equals(rowId))
                        {
                            objNumber = i;
                            break;
                        }
                    }
                }

                // objNumber stays -1 when the array holds no non-null entries, and then nothing is
                // edited or re-registered.
                if (objNumber > -1)
                {
                    object editedObj = context[objNumber];

                    if (editedObj is DynamicObject)
                    {
                        DynamicObject obj = (DynamicObject)editedObj;
                        // Every data pair whose name matches colName exactly, case included, gets
                        // the raw string; dynamic objects get no type conversion.
                        foreach (DataPair dp in obj.Data)
                        {
                            if (String.Equals(dp.Name, colName)) //setting the edited values 
                            {
                                dp.OutputValue = newValue;
                            }
                                
                        }
                        editedObj = obj;
                        context[objNumber] = editedObj; //Modifing the base array
                    }
                    else
                    {
                        // colName must name a public property of the row's type, and that
                        // property's declared type decides how the text is converted.
                        var prop = editedObj.GetType().GetProperty(colName); //getting the specific property in object
                        var type = TypeUtilities.FindTypeByFullName(prop.PropertyType.ToString(), true);
                        object convertedValue = String.Empty;
                        //If Enum, parse accordingly
                        if (type.BaseType != null && type.BaseType.FullName == typeof(Enum).ToString())
                        {
                            convertedValue = Enum.Parse(type, newValue,true);
                        }
                        else
                        {
                            convertedValue = Convert.ChangeType(newValue, prop.PropertyType); //converting the updated value to the type of the property
                        }
                        prop.SetValue(editedObj, (object)convertedValue, null); //Setting new value to the property
                        //re-assign obj to the array of context this makes sures to updated value is updated in context as well due to ref types
                        context[objNumber] = editedObj; //Modifing the base array
                    }
                    //re-register the context for grid with updated  data
                    DynamicObjectContextProvider.UnRegisterDynamicObjectContext(contextIDForFormData.Replace("DynamicContextID_", ""));
                    // Unregistering first and then registering replaces the stored value under the
                    // ID with its "DynamicContextID_" prefix removed.
                    DynamicObjectContextProvider.RegisterDynamicObjectContext(context, contextIDForFormData.Replace("DynamicContextID_", ""));

                    //re-register the context for Processed data with updated data as well
                    DynamicObjectContextProvider.UnRegisterDynamicObjectContext(contextIDForProcessedData.Replace("DynamicContextID_", ""));
                    // The processed-data ID receives the same edited row array, so later reads
                    // such as fetching the selected row's data see the edit.
                    DynamicObjectContextProvider.RegisterDynamicObjectContext(context, contextIDForProcessedData.Replace("DynamicContextID_", ""));
                }
            }

            // AllowGet lets this result be served for GET requests as well as POST.
            return new DecisionsJsonResult
            {
                Data = gridDataContext,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Stores the raw rowId string as the selected-row value, replacing whatever was registered
        /// under that ID; it is not checked against the grid's data.
        /// </summary>
        public void UpdateDynamicGridSelRow(string rowId, string selectedRowContextId)
        {
            DynamicObjectContextProvider.UnRegisterDynamicObjectContext(selectedRowContextId.Replace("DynamicContextID_", ""));
            DynamicObjectContextProvider.RegisterDynamicObjectContext(rowId, selectedRowContextId.Replace("DynamicContextID_", ""));

        }
       
        /// <summary>
        /// Renders the shared CommonDatePicker partial as a grid cell editor whose input starts at
        /// the current server time, with id passed through as its instance ID.
        /// </summary>
        public ActionResult LoadDataGridDatePicker(string id)
        {
            DateTime currentDate = DateTime.Now;
            DatePickerModel DatePickerModel = new DatePickerModel()
            {
                MainDivAttrbs = new Dictionary<string, object> {
                    {"style" , " max-height:25px !important;"},
                    {"IsControl", "true"},
                    {"iscontrolloaded",  "false"},
                    {"componentName","DataGridDatePicker"},
                    {"id","DataGridDatePicker"}
                },
                CalenderLoaderDivAttribs = new Dictionary<string, object> {
                    { "class","calendar"},
                    { "style","display:none;float: left;z-index: 1003;position: relative;"}, 
                },
                DatePickerDivAttribs = new Dictionary<string, object> {
                    {"style","width: 100%;"}
                },                
                DatePickerInputAttribs = new Dictionary<string, object> 
                {
                    { "value",currentDate},                     
                    { "placeholder","<M/d/yyyy>" },
                },
                InstanceId = id,
            };

            return PartialView("CommonDatePicker", DatePickerModel);
        }

        /// <summary>
        /// Records which checkbox-list items are selected, given selList as comma-separated indexes
        /// into the array registered under dataContextId.
        /// </summary>
        public void UpdateDynamicCheckBoxListSelection(string selList, string dataContextId, string selDynamicItemsContextId, bool isMultiple = true)
        {
            // An empty or null selection clears the stored selection by registering null, without
            // reading the container.
            if (String.IsNullOrEmpty(selList))
            {
                DynamicObjectContextProvider.UnRegisterDynamicObjectContext(selDynamicItemsContextId.Replace("DynamicContextID_", ""));
                DynamicObjectContextProvider.RegisterDynamicObjectContext(null, selDynamicItemsContextId.Replace("DynamicContextID_", ""));
                return;
            }

            dynamic container = DynamicObjectContextProvider.GetRegisteredObject(dataContextId);
            List<string> selIndexList = new List<string>();
            if(!String.IsNullOrEmpty(selList))
                selIndexList.AddRange(selList.Replace(" ", "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList());
            string[] selIndex = selIndexList.ToArray();
            if (selIndex.Length == 1)
            {
                if (selIndex[0] == String.Empty)
                {
                    Array.Resize(ref selIndex, 0);
                }
            }
            // If no container is registered, the stored selection is left as it was.
            if (container != null)
            {
                if (!isMultiple)  //Meaning  single selection expected
                {
                    object selectedCheckObject = new object();
                    // In single mode each index overwrites the previous one, so the last parsable
                    // index wins: for "1,4" the element at 4 is stored. If the container is not an
                    // array or no index parses, a bare new object() is stored.
                    for (int i = 0; i < selIndex.Length; i++)
                    {
                        try
                        {
                            if (container is Array) //if base obeject is an array
                            {
                                var rowIndex = Convert.ToInt32(selIndex[i]);
                                selectedCheckObject = container[rowIndex];
                            }
                        }
                        catch (FormatException)
                        {

                        }
                    }
                    DynamicObjectContextProvider.UnRegisterDynamicObjectContext(selDynamicItemsContextId.Replace("DynamicContextID_", ""));
                    DynamicObjectContextProvider.RegisterDynamicObjectContext(selectedCheckObject, selDynamicItemsContextId.Replace("DynamicContextID_", ""));
                }
                else
                {
                    //When a user ctrl+clicks a checkbox which is already checked the value is passed as -1
                    List<int> intArrList = selIndex.Select(s => Convert.ToInt32(s)).Where(id => id >= 0).OrderBy(s => s).ToList();

                    // Negative indexes are dropped and the rest sorted ascending, so "5,-1,2"
                    // selects elements 2 then 5; in this mode the container must be an array, or
                    // this cast throws.
                    Array container2 = (Array)container;
                    Type typeOfArrayToCreate = container2.GetType().GetElementType();
                    Array selectedTxtObject = null;
                    if (intArrList.Any())
                    {
                        // The result array keeps the container's element type rather than object;
                        // when no non-negative index remains, null is stored instead.
                        selectedTxtObject = Array.CreateInstance(typeOfArrayToCreate, intArrList.Count);
                        var selIndxCounter = 0;
                        foreach (var selIndx in intArrList)
                        {
                            selectedTxtObject.SetValue(container2.GetValue(selIndx), selIndxCounter);
                            selIndxCounter++;
                        }
                    }
                    DynamicObjectContextProvider.UnRegisterDynamicObjectContext(selDynamicItemsContextId.Replace("DynamicContextID_", ""));
                    DynamicObjectContextProvider.RegisterDynamicObjectContext(selectedTxtObject, selDynamicItemsContextId.Replace("DynamicContextID_", ""));
                    
                }
            }
        }

        /// <summary>
        /// Loads an uploaded file by name, stores its file name and extension under two context
        /// IDs, and returns the parsed grid as JSON.
        /// </summary>
        public ActionResult DataForCSVGrid(string showHeaders, string contextId, string fileNameId, string fileTypeId, string ValidationModel, string fileName)
        {
            var file = FileDataHelper.GetFileData(fileName);

            // The type is the text after the last dot, so "data.backup.csv" gives "csv"; a name
            // with no dot gives the whole name.
            string fileType = file.FileName.Split('.').Last();

            DynamicObjectContextProvider.UnRegisterDynamicObjectContext(fileNameId.Replace("DynamicContextID_", ""));
            DynamicObjectContextProvider.RegisterDynamicObjectContext(file.FileName, fileNameId.Replace("DynamicContextID_", ""));
            DynamicObjectContextProvider.UnRegisterDynamicObjectContext(fileTypeId.Replace("DynamicContextID_", ""));
            DynamicObjectContextProvider.RegisterDynamicObjectContext(fileType, fileTypeId.Replace("DynamicContextID_", ""));
            return new JsonResult
            {
                Data = getCSVGridDataForSelectedFile(file, showHeaders, contextId,ValidationModel)
            };
        }

        /// <summary>
        /// Builds the grid payload from the CSV helper's result and stores it under contextId; the
        /// helper's result must hold the keys ColNames, columns, GridRows and headerString, or the
        /// indexers throw.
        /// </summary>
        public Dictionary<string, object> getCSVGridDataForSelectedFile(FileData file, string showHeaders, string contextId,string ValidationModel)
        {
            // Headers are used only when showHeaders is exactly the lowercase text "true".
            Dictionary<string, object> CSVDataAndColumns = Helpers.CSVHelper.GetRowsAndColumnsForCSV(file, (showHeaders == "true"), contextId);
            Dictionary<string, object> json = new Dictionary<string, object>();

            var gridHeaderIds = CSVDataAndColumns["ColNames"] as List<string>;
            // ColNames and columns are copied only when they have the expected list types, while
            // GridRows is always added, even when null.
            if (gridHeaderIds != null)
                json.Add("ColNames", gridHeaderIds);
            var gridHeaderObjects = CSVDataAndColumns["columns"] as List<object>;
            if (gridHeaderObjects != null)
                json.Add("columns", gridHeaderObjects);
            var gridRowObjects = CSVDataAndColumns["GridRows"] as List<Dictionary<string, string>>;
            json.Add("GridRows", gridRowObjects);

            string customHeader = CSVDataAndColumns["headerString"] as string;
            // A null or whitespace header becomes an empty string, so the client always gets text.
            json.Add("headerString", string.IsNullOrWhiteSpace(customHeader) ? string.Empty : customHeader);

            // ValidationModel is JSON text deserialized into the validation description that the
            // helper checks every grid row against.
            ValidationDescriptionModel validationDescription = new JavaScriptSerializer().Deserialize<ValidationDescriptionModel>(ValidationModel);
            Dictionary<string, object> validationData = Helpers.CSVHelper.ApplyValidationAndGetInvalidCell(gridRowObjects, validationDescription);
            json.Add("ValidationData", validationData);
            
            //Save to Context
            DynamicObjectContextProvider.UnRegisterDynamicObjectContext(contextId.Replace("DynamicContextID_", ""));
            // The whole payload, validation results included, is stored so later requests can read
            // the grid back from the context.
            DynamicObjectContextProvider.RegisterDynamicObjectContext(json, contextId.Replace("DynamicContextID_", ""));
            return json;
        }
       
    }
}
