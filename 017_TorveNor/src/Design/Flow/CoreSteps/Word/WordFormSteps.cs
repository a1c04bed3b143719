/*
 * Word form operations exposed as flow methods: SetCheckboxFieldInWordDoc sets every checkbox with
 * a given name to one value and returns the new document bytes. SetOffice2010CheckboxValue updates
 * a single content-control checkbox and is also called by SetCheckboxFieldsInWordDoc.Run.
 */
using System.IO;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using System;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml;
using TorveNor.Design.Flow.StepImplementations;
using DocumentFormat.OpenXml.Office2010.Word;

namespace TorveNor.Design.Flow.CoreSteps.Word
{
    using CB = DocumentFormat.OpenXml.Wordprocessing.CheckBox;
    using SCB = SdtContentCheckBox;

    [ShapeImageAndColorProvider(null, "flow step images|type_doc.svg")]
    [AutoRegisterMethodsOnClass(true, "Data", "MS Word")]
    public class WordFormSteps
    {
        /// <summary>
        /// Names are compared case-insensitively, legacy checkboxes by FormFieldName and content
        /// controls by Tag only; e.g. checkBoxName "agree" matches a form field named "Agree". The
        /// edits reach memoryStream when doc is disposed, which is why ToArray runs after the inner
        /// using.
        /// </summary>
        public byte[] SetCheckboxFieldInWordDoc(FileData documentFile, string checkBoxName, bool valueToSet)
        {

            using (MemoryStream memoryStream = new MemoryStream())
            {
                memoryStream.Write(documentFile.Contents, 0, documentFile.Contents.Length);

                using (WordprocessingDocument doc = WordprocessingDocument.Open(memoryStream, true))
                {
                    foreach (OpenXmlElement element in doc.MainDocumentPart.Document.Body.Descendants().Where(x => x is CB || x is SCB))
                    {
                        CB cb = element as CB;
                        if (cb != null)
                        {
                            FormFieldName name = cb.Parent.ChildElements.First<FormFieldName>();
                            if (name != null && name.Val != null
                                && name.Val.Value.Equals(checkBoxName, StringComparison.OrdinalIgnoreCase))
                            {

                                // A missing default-state element is created and attached to the
                                // checkbox ahead of any checked-state element.
                                DefaultCheckBoxFormFieldState default_checbox_state = cb.GetFirstChild<DefaultCheckBoxFormFieldState>();
                                var checkedState = cb.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.Checked>();

                                if (default_checbox_state == null)
                                {
                                    default_checbox_state = new DefaultCheckBoxFormFieldState();
                                    if (checkedState != null)
                                        cb.InsertBefore(default_checbox_state, checkedState);
                                    else
                                        cb.Append(default_checbox_state);
                                }
                                // An existing Val is updated in place; w:checked is written only
                                // when it is already present.
                                if (default_checbox_state.Val != null)
                                {
                                    default_checbox_state.Val.Value = valueToSet;
                                }
                                else
                                {
                                    default_checbox_state.Val = new OnOffValue(valueToSet);
                                }
                                if (checkedState != null)
                                    checkedState.Val = new OnOffValue(valueToSet);
                            }
                        }

                        SCB scb = element as SCB;
                        if (scb != null)
                        {
                            var bk = scb.Parent.ChildElements.First<Tag>();
                            if (bk != null && bk.Val != null
                                && bk.Val.Value.Equals(checkBoxName, StringComparison.OrdinalIgnoreCase))
                            {
                                SetOffice2010CheckboxValue(scb, valueToSet);
                            }
                        }
                    }
                }

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Sets w14:checked to one or zero and rewrites the first text run inside the content
        /// control to the matching ballot-box glyph, so that the stored flag and the visible mark
        /// agree. checkbox.Parent is the control's properties and Parent.Parent is the control
        /// itself.
        /// </summary>
        internal static void SetOffice2010CheckboxValue(SCB checkbox, bool value)
        {
            // The glyph's text is located before anything changes, so a control with no Run throws
            // here from First() and the checked flag is left as it was.
            DocumentFormat.OpenXml.Wordprocessing.Text t = checkbox.Parent.Parent.Descendants<Run>().First().GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.Text>();
            if (value)
            {
                checkbox.Checked.Val = OnOffValues.One;
                t.Text = "☒";
            }
            else
            {

                checkbox.Checked.Val = OnOffValues.Zero;
                t.Text = "☐";
            }

        }
    }
}
