/*
 * Generates a new form from a list of data descriptions, saves it, and returns its registration
 * id. CreateForm works out the outcome names, copies the declared inputs onto a new surface, and
 * then lays out content by style. Canvas styles place components at absolute positions; grid
 * styles build rows and columns. Both builders add a label and a default control for each
 * description the control factory supports, followed by one button per outcome. Tab order is
 * numbered from 1 through the buttons. SetupControl applies the outcome and output-only flags to
 * each control through members looked up by name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using Welnotec.Designers.Forms.Containers;
using Welnotec.Designers.Forms.Containers.Internals;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;



namespace TorveNor.Design.Form.SimpleDataForms
{
    public static class FormCreationUtility
    {
        public static string CreateForm(FormCreationParameters parameters, DataDescription[] data, DataDescription[] delaredFormInputData)
        {
            // For example, "Ok" with a cancel name of "Cancel" gives two buttons, while a blank
            // cancel name gives only "Ok".
            string[] outcomes = (string.IsNullOrWhiteSpace(parameters.CancelOutcomeName) ? new [] { parameters.DoneOutcomeName } : new[] { parameters.DoneOutcomeName, parameters.CancelOutcomeName});
            // The fresh sequential id is what CreateForm returns to the caller.
            ElementRegistration reg = new ElementRegistration()
            {
                EntityFolderID = parameters.FolderId,
                EntityName = parameters.FormName,
                ElementAttribute = new ElementType[1],
                ComponentRegistrationId = SequentialGuid.NewGuid().ToString()
            };

            FormSurface surface = new FormSurface();

            // A null list gives a form with no declared inputs; each declared entry keeps its
            // name, list flag and type, with the third flag set to false.
            surface.InputData = (delaredFormInputData ?? new DataDescription[]{}).Select(d => new FormInputDataDescription(d.Name, d.IsList, false, d.Type)).ToArray();
            // Only these four layout values add content; any other value still saves the form, but
            // with no controls.
            if (parameters.LayoutStyle == FormLayout.CanvasLabelLeft || parameters.LayoutStyle == FormLayout.CanvasLabelTop)
            {
                BuildCanvas(surface, parameters, data, outcomes);
            }
            else if (parameters.LayoutStyle == FormLayout.GridLabelLeft || parameters.LayoutStyle == FormLayout.GridLabelTop)
            {
                BuildGrid(surface, parameters, data, outcomes);
            }

            FormSurfaceHelpers.SaveSurface(surface, reg, null);

            return reg.ComponentRegistrationId;
        }

        private static void BuildCanvas(FormSurface surface, FormCreationParameters parameters, DataDescription[] data, string[] outcomes)
        {
            surface.RootContainerType = RootContainerType.Canvas;
            var root = (IFormContainerEx) surface.RootContainer;

            int y = parameters.PadTop;
            // Controls start right of a 150-pixel label column for label-left layouts, or 10
            // pixels in for label-top layouts. With PadLeft 50, that gives x = 200 or x = 60.
            int x = parameters.PadLeft + (parameters.LayoutStyle == FormLayout.CanvasLabelLeft ? 150 : 10);
            // One counter is shared by controls and buttons, so buttons tab after every field.
            int tabIndex = 1;

            foreach (var dataDescription in data)
            {
                // Descriptions with no default control are skipped completely: no label is added
                // and no tab index is used.
                var control = FormControlFactory.GetDefaultControlForType(dataDescription);

                if (control != null)
                {
                    SetupControl(control, parameters, tabIndex++);

                    if (parameters.LayoutStyle == FormLayout.CanvasLabelLeft)
                    {
                        // The label-left label sits on the same y as its control, so only the
                        // control's height advances y.
                        root.AddChild(new SilverLabel() { Text = StringUtils.FixLabelText(dataDescription.DisplayName) }, new FormComponentInfo() { Left = parameters.PadLeft + 10, Top = y });
                    }
                    else
                    {
                        var label = new SilverLabel() { Text = StringUtils.FixLabelText(dataDescription.DisplayName) };
                        root.AddChild(label, new FormComponentInfo() { Left = x, Top = y });
                        // The label-top label sits above the control, and y moves down by the
                        // label height plus a 10-pixel gap.
                        y += (int) (label.RequestedHeight + 10);
                    }

                    root.AddChild(control, new FormComponentInfo() { Left = x, Top = y });
                    // For example, a control at y 50 with height 25 puts the next row at 85.
                    y += (int) (control.RequestedHeight + 10);
                }
            }
            // Buttons share the final y and run left to right from the control column, each 10
            // pixels after the previous one.
            foreach (var outcome in outcomes)
            {
                var button = new SilverButton() { Text = outcome, OutcomePathName = outcome };
                button.TabOrder = tabIndex++;
                root.AddChild(button, new FormComponentInfo() { Left = x, Top = y });
                x += (int) (button.RequestedWidth + 10);
            }

            surface.DesignerWidth = 500;
            // Height is the last row's y plus 50 pixels, which leaves room for the button row.
            surface.DesignerHeight = y + 50;
        }

        private static void BuildGrid(FormSurface surface, FormCreationParameters parameters, DataDescription[] data, string[] outcomes)
        {
            surface.RootContainerType = RootContainerType.Grid;
            var root = surface.RootContainer as SilverGrid;

            var childInfos = new List<SilverGridChildInfo>();
            var rows = new List<SilverGridRow>();
            var cols = new List<SilverGridColumn>();

            // Row 0 and column 0 are fixed padding, and the resizable 30-pixel row added next
            // stays last as a filler.
            rows.Add(new SilverGridRow() { RequestedSize = parameters.PadTop, LayoutType = LayoutElementType.Fixed });
            cols.Add(new SilverGridColumn() { RequestedSize = parameters.PadLeft, LayoutType = LayoutElementType.Fixed });
            // New rows are inserted at rows.Count - 1, just before the filler. A child given row
            // rows.Count - 1 before the insert lands in the new row: [pad, filler] becomes [pad,
            // new, filler], with the child in row 1.
            rows.Add(new SilverGridRow() { RequestedSize = 30, LayoutType = LayoutElementType.Resize });

            // Label-left uses a fixed 150-pixel label column plus a resizable control column;
            // label-top uses a single resizable column.
            if (parameters.LayoutStyle == FormLayout.GridLabelLeft)
            {
                cols.AddRange(new[] {
                    new SilverGridColumn() { RequestedSize = 150, LayoutType = LayoutElementType.Fixed },
                    new SilverGridColumn() { RequestedSize = 1, LayoutType = LayoutElementType.Resize },
            });
            }
            else
            {
                cols.Add(new SilverGridColumn() { RequestedSize = 1, LayoutType = LayoutElementType.Resize });
            }

            int tabIndex = 1;
            foreach (var dataDescription in data)
            {
                var control = FormControlFactory.GetDefaultControlForType(dataDescription);
                if (control == null)
                    continue;

                SetupControl(control, parameters, tabIndex++);

                if (parameters.LayoutStyle == FormLayout.GridLabelLeft)
                {
                    childInfos.Add(new SilverGridChildInfo(new SilverLabel() { Text = StringUtils.FixLabelText(dataDescription.DisplayName), },
                                                           1, 1, rows.Count - 1, 1));
                    childInfos.Add(new SilverGridChildInfo(control, 2, 1, rows.Count - 1, 1));

                    // Label and control share one row, sized to the control's requested height.
                    rows.Insert(rows.Count - 1, new SilverGridRow() { RequestedSize = control.RequestedHeight, LayoutType = LayoutElementType.Fixed });
                }
                else
                {
                    childInfos.Add(new SilverGridChildInfo(new SilverLabel() { Text = StringUtils.FixLabelText(dataDescription.DisplayName), },
                                                           1, 1, rows.Count - 1, 1));
                    // In label-top layouts the label gets its own 25-pixel row, and the control is
                    // placed in the next row.
                    rows.Insert(rows.Count - 1, new SilverGridRow() { RequestedSize = 25, LayoutType = LayoutElementType.Fixed });

                    childInfos.Add(new SilverGridChildInfo(control, 1, 1, rows.Count - 1, 1));
                    rows.Insert(rows.Count - 1, new SilverGridRow() { RequestedSize = control.RequestedHeight, LayoutType = LayoutElementType.Fixed });
                }
            }
            
            // Fixed 15-pixel spacer between the fields and the buttons.
            rows.Insert(rows.Count - 1, new SilverGridRow() { RequestedSize = 15, LayoutType = LayoutElementType.Fixed });
            // CreateForm always passes at least the done outcome, so this branch runs whenever
            // BuildGrid is called from it.
            if (outcomes.Length != 0)
            {
                SilverHorizontalStack buttonStack = new SilverHorizontalStack();
                double height = 0;

                foreach (var outcome in outcomes)
                {
                    var button = new SilverButton() { Text = outcome, OutcomePathName = outcome };
                    button.TabOrder = tabIndex++;
                    // The stack's height is set to the tallest button's height.
                    height = Math.Max(height, button.RequestedHeight);
                    ((IFormContainerEx)buttonStack).AddChild(button, new FormComponentInfo());
                }

                buttonStack.RequestedHeight = height;
                // The stack goes in the row just before the filler and spans two columns.
                childInfos.Add(new SilverGridChildInfo(buttonStack, 1, 2, rows.Count - 1, 1));
                ((IFormContainerEx)root).AddChild(buttonStack, new FormComponentInfo() { Row = rows.Count - 1, Column = 0, RowSpan = 1, ColSpan = 2 });

                rows.Insert(rows.Count - 1, new SilverGridRow() { RequestedSize = buttonStack.RequestedHeight, LayoutType = LayoutElementType.Fixed });
            }

            // Rows, columns and placements are only handed to the grid here, after every insert,
            // so the indexes recorded above match the final row list.
            root.Initialize(rows.ToArray(), cols.ToArray(), childInfos.ToArray());

            surface.DesignerWidth = 500;
            double h = 0;
            // Designer height is the sum of all rows, including the padding, filler and spacer,
            // plus 4. For example, PadTop 50, one label-left control of 25, spacer 15, buttons of
            // 30 and filler 30 give 150 + 4 = 154.
            Array.ForEach(rows.Select(r => r.RequestedSize).ToArray(), height => h += height);
            surface.DesignerHeight = h + 4;
        }

        static void SetupControl(NorbeTix.UI.Forms.IFormComponent control, FormCreationParameters parameters, int index)
        {
            // The index comes from the builder's shared counter, starting at 1.
            control.TabOrder = index;

            // Only the done outcome is listed, so the cancel outcome never enforces these fields.
            // Controls without a writable member of that name are left unchanged.
            if (parameters.OutputsOptional)
            {
                var m1 = control.GetType().GetDataMemberAccessor("OptionalOnOutputs");
                if (m1 != null && m1.CanWrite)
                    m1.SetValue(control, new [] { parameters.DoneOutcomeName });
            }
            else
            {
                var m1 = control.GetType().GetDataMemberAccessor("RequiredOnOutputs");
                if (m1 != null && m1.CanWrite)
                    m1.SetValue(control, new [] { parameters.DoneOutcomeName });
            }

            // Unlike the outcome lists, this flag is set whenever the member exists, so false is
            // written explicitly as well.
            var m2 = control.GetType().GetDataMemberAccessor("OutputOnly");
            if (m2 != null)
            {
                if (parameters.OutputOnly)
                {
                    m2.SetValue(control, true);
                }
                else
                {
                    m2.SetValue(control, false);
                }
            }
        }
    }
}
