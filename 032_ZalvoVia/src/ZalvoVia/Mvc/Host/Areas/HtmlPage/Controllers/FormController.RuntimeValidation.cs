/*
 * Checks one form component's submitted value at run time and returns the validation issues to
 * show, or null when there are none. The component's data name is worked out first and used to
 * find its entry in the submitted name/value pairs. Types registered with the component validation
 * factory are handed to it whole. All other types go through built-in checks, which run only when
 * the current outcome path is one the component marks as required, or the path is empty. Those
 * checks pick type-specific range and size rules by the runtime type name, then a shared
 * required-value test that, for drop-downs, also reads the posted selected index from the request
 * form.
 */
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class FormController : DecisionsController
    {
        /// <summary>
        /// Returns the first failing check's issues as an array, except multi-file upload, which
        /// can return one issue per oversized file; null means the value passed. contentControl is
        /// dynamic, so each property read is resolved at run time against its actual type.
        /// </summary>
        public ValidationIssue[] GetRunTimeValidationIssuesForComponent(List<DataPair> formdata, dynamic contentControl, string outComePath)
        {
            // Stays empty when the control matches none of the three shapes below, so later
            // lookups by name then match only a pair with an empty name.
            string dataname = string.Empty;
            // Single-select list controls keep their value under the selected-item name and
            // multi-select list content under the selected-items name; anything else falls back to
            // a DataName property if its type declares one. The list checks come first, so a list
            // control that also has DataName uses the list name.
            if (contentControl is Welnotec.Components.ListBase<Object>)
            {
                dataname = contentControl.SelectedItemDataName;
            }
            else if (IsControlListDataContentBase(contentControl))
            {
                dataname = contentControl.SelectedItemsDataName;
            }
            else if ((contentControl.GetType() as Type).GetProperty("DataName") != null)
            {
                dataname = contentControl.DataName;
            }
            // Registration is looked up by the exact runtime type. A registered component skips
            // every rule below, including the required-outcome test, and the factory receives the
            // first pair with the data name, or null if none was posted.
            if (_componentsValidationFactory.IsComponentRegistered(contentControl.GetType()))
            {
                DataPair newdata = formdata.FirstOrDefault(x => x.Name == dataname);
                // The as cast yields null when the control does not derive from
                // SilverFormComponentBase.
                return _componentsValidationFactory.RunValidation(contentControl as SilverFormComponentBase, newdata, outComePath);
            }
            else
            {
                // RequiredOnOutputs is read only when the type declares it. Without it, and
                // without the merge below, requirecontrols stays null and the method returns null,
                // so no built-in check runs.
                string[] requirecontrols = null;
                if ((contentControl.GetType() as Type).GetProperties().FirstOrDefault(p => p.Name == "RequiredOnOutputs") != null)
                {
                    requirecontrols = contentControl.RequiredOnOutputs;
                }
                // When a data content control takes its requirements from input data, optional
                // outputs count as required too. Either list may be null and is replaced by an
                // empty one, so after this step requirecontrols is never null. Example: required
                // {"Save"} and optional {"Submit"} give {"Save","Submit"}.
                if (IsControlDataContentBase(contentControl) && contentControl.UseAdditionalOutputProperties && contentControl.GetRequiredFromInputData)
                {
                    requirecontrols = (Enumerable.Concat(requirecontrols ?? new string[0], contentControl.OptionalOnOutputs ?? new string[0]) as IEnumerable<string> ?? new string[0]).ToArray();
                }


                if (requirecontrols != null)
                {
                    // An empty outcome path matches every control that has a requirement list; any
                    // other path must appear in that list exactly, otherwise no check runs and
                    // null is returned.
                    if (requirecontrols.Contains(outComePath) || outComePath == "")
                    {

                        bool isDropDown = false;
                        if (contentControl != null)
                        {
                            dynamic ContentControl = contentControl;
                            string ComponentType = ContentControl.GetType().Name;
                            // Dispatch uses the exact type name, so a subclass of one of these
                            // controls gets none of these cases, only the required-value test.
                            // Cases that break go on to that test; the size and range cases return
                            // early only on failure.
                            switch (ComponentType)
                            {


                                // This compares length in characters of the submitted value's
                                // string form. If no pair matches, or its value is null, the
                                // length checks are skipped.
                                case "SilverPasswordBox":


                                    int minlength = ContentControl.MinimumLength;
                                    int maxlength = ContentControl.MaximumLength;
                                    dataname = ContentControl.DataName;
                                    var value = formdata.Where(s => s.Name == ContentControl.DataName).Select(s => (s.OutputValue)?.ToString());
                                    // Counts characters of the first matching pair's value.
                                    // Example: MinimumLength 8 with "abc12" gives 8 > 5 and the
                                    // lower-bound issue; the upper bound is checked only if the
                                    // lower one passes.
                                    if (value.FirstOrDefault() != null && minlength > value.FirstOrDefault().Count())
                                    {
                                        return new ValidationIssue[]{new ValidationIssue(contentControl, string.Format(Helpers.TranslationHelper.GetTranslation("Password length cannot be less than {0}"), minlength))
                                        };
                                    }
                                    else if (value.FirstOrDefault() != null && maxlength < value.FirstOrDefault().Count())
                                    {
                                        return new ValidationIssue[]{new ValidationIssue(contentControl, string.Format(Helpers.TranslationHelper.GetTranslation("Password length cannot be greater than {0}"), maxlength))
                                        };
                                    }
                                    break;
                                case "SilverNumberBox":


                                    double max = ContentControl.Maximum;
                                    double min = ContentControl.Minimum;

                                    dataname = ContentControl.DataName;
                                    var cdata = formdata.Where(x => x.Name == dataname);
                                    var arrCdata = cdata as DataPair[] ?? cdata.ToArray();
                                    if (arrCdata.Any())
                                    {
                                        var enteredvalue = arrCdata.First().OutputValue;
                                        if (enteredvalue != null)
                                        {
                                            var doubledata = Convert.ToDouble(enteredvalue);

                                            if (doubledata > max || doubledata < min)
                                            {
                                                return new ValidationIssue[]{new ValidationIssue(contentControl, string.Format(Helpers.TranslationHelper.GetTranslation("Number should between {0} and {1}"), min, max))
                                                };
                                            }
                                        }
                                    }
                                    break;
                                case "SilverCombo":
                                    // No check happens here; the flag makes the required-value
                                    // test also demand a posted selected index.
                                    isDropDown = true;
                                    break;
                                case "SilverFileUpload":
                                    int maxfilesize = ContentControl.MaxFileSize;
                                    dataname = ContentControl.DataName;
                                    var singlefiledata = formdata.FirstOrDefault(x => x.Name == dataname);
                                    // Base64 string output gets no size check, and nothing is
                                    // checked when no pair with the data name was posted.
                                    if (singlefiledata != null && ContentControl.OutputType != FileOutputType.Base64String)
                                    {
                                        if (ContentControl.OutputType == FileOutputType.FileData)
                                        {
                                            var filedata = singlefiledata.OutputValue as TorveNor.Data.DataTypes.FileData;
                                            if (filedata != null)
                                            {
                                                var filesize = filedata.Contents.LongCount();
                                                // Integer division truncates to whole kilobytes
                                                // before comparing. Example: with MaxFileSize 1,
                                                // 2047 bytes pass since 2047 / 1024 = 1, while 2048
                                                // bytes give 2 and fail.
                                                if ((filesize / 1024) > maxfilesize)
                                                {
                                                    return new ValidationIssue[]{new ValidationIssue(contentControl, Helpers.TranslationHelper.GetTranslation("File size is greater than MaxFileSize"))
                                                                        };
                                                }
                                            }
                                        }
                                        else if (ContentControl.OutputType == FileOutputType.ByteArray)
                                        {
                                            var filedata = singlefiledata.OutputValue as byte[];
                                            if (filedata != null)
                                            {
                                                var filesize = filedata.LongCount();
                                                if ((filesize / 1024) > maxfilesize)
                                                {
                                                    return new ValidationIssue[]{new ValidationIssue(contentControl, Helpers.TranslationHelper.GetTranslation("File size is greater than MaxFileSize"))
                                                                        };
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case "SilverMultiFileUpload":
                                    int maxmultifilesize = ContentControl.MaxFileSize;
                                    dataname = ContentControl.DataName;
                                    var multifiledata = formdata.FirstOrDefault(x => x.Name == dataname);
                                    // Only the FileData array output is size-checked; other
                                    // multi-file output types, and values of another type, go
                                    // straight to the required-value test.
                                    if (multifiledata != null && ContentControl.MultiOutputType == MultiFileOutputType.FileDataAsArray)
                                    {
                                        // Created on the first oversized file, so a batch with
                                        // none leaves it null and the method goes on to the
                                        // required-value test.
                                        List<ValidationIssue> resulttArr = null;
                                        if (multifiledata.OutputValue is TorveNor.Data.DataTypes.FileData[] multifilecdata)
                                        {
                                            foreach (var item in multifilecdata)
                                            {
                                                if ((item.Contents.LongCount() / 1024) > maxmultifilesize)
                                                {
                                                    if (resulttArr == null) resulttArr = new List<ValidationIssue>();
                                                    // Each oversized file adds its own issue naming the
                                                    // file, with break level NoCommit, so all failing
                                                    // files are reported together.
                                                    resulttArr.Add(new ValidationIssue(contentControl, string.Format(Helpers.TranslationHelper.GetTranslation("{0}, File size is greater than MaxFileSize"), item.FileName), null, BreakLevel.NoCommit));
                                                }
                                            }
                                        }
                                        if (resulttArr != null)
                                        {
                                            return resulttArr.ToArray();
                                        }
                                    }
                                    break;
                                case "SilverAdvancedMaskedTextBox":
                                    // Uses the data name found at the start, which this case does
                                    // not reset. A value that is not a string reaches the mask
                                    // check as null.
                                    var maskedvalue = formdata.FirstOrDefault(x => x.Name == dataname);
                                    if (maskedvalue != null)
                                    {
                                        ValidationIssue[] maskedcheck = GetValidationsForAdvancedMaskedTextBox(maskedvalue.OutputValue as string, contentControl);
                                        if (maskedcheck != null)
                                        {
                                            return maskedcheck;
                                        }
                                    }
                                    break;
                                // Returning here skips the required-value test, so this control is
                                // never reported as missing by this method.
                                case "SilverAutoCompleteBox":
                                    return null;
                            }
                        }
                        // True means the value counts as missing and yields the "must be
                        // specified" issue.
                        bool datacheck = false;
                        // An empty but non-null pair list counts as missing for every control; a
                        // null list counts as present, so no issue is raised.
                        if (formdata != null && !formdata.Any())
                            datacheck = true;
                        else
                        {
                            if (formdata != null)
                                foreach (DataPair item in formdata)
                                {
                                    // Every pair with the data name is examined until one is found
                                    // missing; if no pair carries the name, nothing is reported.
                                    if (item.Name == dataname)
                                    {
                                        // A null value, an empty string, or a string holding a
                                        // single double-quote character counts as not entered.
                                        if (item.OutputValue == null || item.OutputValue.Equals(string.Empty) || item.OutputValue.Equals("\""))
                                        {
                                            datacheck = true;
                                            break;
                                        }
                                        if (isDropDown)
                                        {
                                            // The selected index comes from the raw request form
                                            // under the data name plus "_SelectedIndex". A
                                            // missing, empty or "-1" index means nothing was
                                            // picked, even when a value was posted.
                                            string selectedIndex = Request.Form[dataname + "_SelectedIndex"];
                                            if (string.IsNullOrEmpty(selectedIndex) || selectedIndex == "-1")
                                            {
                                                datacheck = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                        }
                        if (datacheck)
                        {
                            ValidationIssue issue = new ValidationIssue();
                            // The reason shows the data name, which is an empty string when none
                            // was found.
                            issue.Reason = string.Format(TranslationHelper.GetTranslation("'{0}' must be specified"), (dataname ?? ""));
                            issue.Source = contentControl;
                            return new ValidationIssue[] { issue };
                        }
                    }
                }
                // Reached when the outcome path is not required, no requirement list exists, or
                // every check passed.
                return null;
            }
        }
    }
}
