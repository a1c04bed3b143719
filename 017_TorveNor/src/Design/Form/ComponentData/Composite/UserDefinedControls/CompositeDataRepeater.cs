/*
 * A design-time data repeater that links itself to add and remove action buttons on its surface
 * and moves per-child data in and out. AddButton and RemoveButton resolve a chosen name against
 * the surface's action buttons and keep both the button and its component id. The ClientData
 * getter packs three named pairs: child data under ComponentId, the selected row under
 * GetSelectedItemKey(), and child root JSON under a "_rootSurfaceJson" key. The setter reads the
 * first two back, pushing each child's data into every control of that child's surface. Most other
 * members re-declare base properties only to hide them, or to pin width bounds while
 * IsVerticalStack is set.
 */
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData.Composite.ActionControls;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using static TorveNor.Utilities.Data.Extenders;
using Newtonsoft.Json;
using Welnotec.Components;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using System.Collections.Generic;

namespace TorveNor.Design.Form.ComponentData.Composite.UserDefinedControls
{
    public class CompositeDataRepeater : DataRepeater, IActiveFormFlowMultipleOutputProvider
    {
        public CompositeDataRepeater()
        {
            ComponentName = "DataRepeater";
            defaultComponentName = "DataRepeater";
        }

        [PropertyHidden()]public override bool ShowSeparator { get; set; } = true;
        /// <summary>
        /// Always false here; the matching SelectedItemLineNumberDataName property is hidden below
        /// as well.
        /// </summary>
        protected override bool ShowSelectedItemLineNumberDataNameInput => false;

        /// <summary>
        /// These hold the buttons chosen through AddButton/RemoveButton, or values written directly
        /// through the CompositeRepeater… properties.
        /// </summary>
        private CompositeActionButton compositeRepeaterAddButton;
        private CompositeActionButton compositeRepeaterRemoveButton;

        /// <summary>
        /// The picker attribute limits sources to SimpleFormRepeater elements, while storage stays
        /// in base.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Source", new string[] { "Common Properties" })]
        [ElementRegistrationPickerEditor(new ElementType[] {ElementType.SimpleFormRepeater },
            BehaviorTypeName = "TorveNor.Design.Form.ComponentData.Composite.Behaviour.CompositeFormRepeaterFormBehaviour",
            DefaultName = "Data Repeater")]
        public override string FormId
        {
            get => base.FormId;
            set => base.FormId = value;
        }
        
        /// <summary>
        /// The two keys are exactly the first two pair names the ClientData getter emits. For
        /// ComponentId "rep1" they are "rep1" and "rep1_selectedRowId"; the rootSurfaceJson key is
        /// not listed.
        /// </summary>
        [PropertyHidden()]
        [ClientOption]
        public string[] ServerDataKeys => new string[] { ComponentId, ComponentId + "_selectedRowId" };

        /// <summary>
        /// This is rebuilt on every read and feeds the AddButton dropdown through the
        /// SelectStringEditor source name "AddDataButtons".
        /// </summary>
        [PropertyHidden(true)]
        private string[] AddDataButtons => SurfaceAddDataButtons.Select(item => item.ComponentName).ToArray();

        [PropertyHidden(true)]
        private string[] RemoveDataButtons => SurfaceRemoveDataButtons.Select(item => item.ComponentName).ToArray();

        /// <summary>
        /// With no surface this is empty. Otherwise it holds every CompositeActionButton child
        /// whose SelectedBehaviorType equals "Data Repeater Add" exactly.
        /// </summary>
        private CompositeActionButton[] SurfaceAddDataButtons
        {
            get
            {
                if (Surface == null) return new CompositeActionButton[] {};
                return Surface.EnumerateChildren<CompositeActionButton>().Where(s => s.SelectedBehaviorType == "Data Repeater Add").ToArray();
            }
        }
        
        private CompositeActionButton[] SurfaceRemoveDataButtons
        {
            get
            {
                if (Surface == null) return new CompositeActionButton[] { };
                return Surface.EnumerateChildren<CompositeActionButton>().Where(s => s.SelectedBehaviorType == "Data Repeater Remove").ToArray();
            }
        }

        /// <summary>
        /// Unlike the AddButton setter, this assigns the field without updating
        /// AddButtonComponentId.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public CompositeActionButton CompositeRepeaterAddButton
        {
            get => compositeRepeaterAddButton;
            set
            {
                compositeRepeaterAddButton = value;
                OnPropertyChanged("CompositeRepeaterAddButton");
            }
        }

        [WritableValue]
        [PropertyHidden]
        public CompositeActionButton CompositeRepeaterRemoveButton
        {
            get => compositeRepeaterRemoveButton;
            set
            {
                compositeRepeaterRemoveButton = value;
                OnPropertyChanged("CompositeRepeaterRemoveButton");
            }
        }

        [PropertyClassification(0, "Add Button", new string[] { "Input Data" })]
        [SelectStringEditor("AddDataButtons", SelectStringEditorType.DropdownList, true)]
        public override string AddButton
        {
            get
            {
                if (compositeRepeaterAddButton == null) return null;
                return compositeRepeaterAddButton.ComponentName;
            }
            set
            {
                // A value that matches no button makes FirstOrDefault return null, which clears
                // the selection just as an empty value does. With duplicate names, the first in
                // surface order wins.
                if (!string.IsNullOrEmpty(value) && SurfaceAddDataButtons.IsNotEmpty())
                {
                    compositeRepeaterAddButton = SurfaceAddDataButtons.FirstOrDefault(n => n.ComponentName == value);
                }
                else
                {
                    compositeRepeaterAddButton = null;
                }
                // The stored id mirrors the resolved button and becomes null whenever the
                // selection is cleared.
                AddButtonComponentId = compositeRepeaterAddButton != null ? compositeRepeaterAddButton.ComponentId : null;
                OnPropertyChanged("AddButton");
            }
        }

        [PropertyClassification(1, "Remove Button", new string[] { "Input Data" })]
        [SelectStringEditor("RemoveDataButtons", SelectStringEditorType.DropdownList, true)]
        public override string RemoveButton
        {
            get
            {
                if (compositeRepeaterRemoveButton == null) return null;
                return compositeRepeaterRemoveButton.ComponentName;
            }
            set
            {
                // This follows the same resolution as AddButton but uses buttons marked "Data
                // Repeater Remove".
                if (!string.IsNullOrEmpty(value) && SurfaceRemoveDataButtons.IsNotEmpty())
                {
                    compositeRepeaterRemoveButton = SurfaceRemoveDataButtons.FirstOrDefault(n => n.ComponentName == value);
                }
                else
                {
                    compositeRepeaterRemoveButton = null;
                }
                RemoveButtonComponentId = compositeRepeaterRemoveButton != null ? compositeRepeaterRemoveButton.ComponentId : null;
                OnPropertyChanged("RemoveButton");
            }
        }

        [PropertyHidden()]
        public override DataPair[] ClientData
        {
            get
            {
                // The getter builds three pairs. For ComponentId "rep1" with children c1 and c2,
                // it yields "rep1"→[c1 data, c2 data], "rep1_selectedRowId"→selectedItemId, and
                // "rep1_rootSurfaceJson"→[c1 JSON, c2 JSON].
                List<DataPair> pairs = new List<DataPair>();
                List<DataPair> pairrootJson = new List<DataPair>();
                // When Children is null, the empty queue skips the loop, leaving the first and
                // third pairs with empty arrays.
                foreach (var child in this.Children ?? new ConcurrentQueue<RuntimeChildrenProviderChildInfo>())
                {
                    pairs.Add(new DataPair(child.Id, child.ClientData));
                    pairrootJson.Add(new DataPair(child.Id, child.RootContainerJson));
                }
                return new [] { new DataPair((ComponentId ?? ""), pairs.ToArray()), new DataPair(GetSelectedItemKey(), selectedItemId), new DataPair(ComponentId + "_rootSurfaceJson", pairrootJson.ToArray()) };
            }
            set
            {
                // A null array is ignored, so selectedItemId keeps its current value.
                if (value == null) return;

                DataPair c;

                // If no pair carries ComponentId, child data is skipped, but the selected row is
                // still read below.
                var dp = value.FirstOrDefault(t => t.Name == ComponentId);
                if (dp != null)
                {
                    
                    // OutputValue must be an object[] of DataPair. The direct casts throw on any
                    // other shape, while null yields no children.
                    foreach (var child in ((object[])dp.OutputValue)?.Cast<DataPair>().ToArray() ?? new DataPair[0])
                    {
                        // Children with null data are skipped and their surfaces keep their
                        // values.
                        if (child.OutputValue != null)
                        {
                            // A child whose name resolves to no surface is skipped.
                            var surface = GetSurface(child.Name);
                            if (surface != null)
                            {

                                // Pairs with null or empty names are dropped. The filtered array
                                // is built once per child and handed to every control on that
                                // surface.
                                var serverClientData     = ((object[])child.OutputValue)?.Cast<DataPair>().Where(s=>!String.IsNullOrEmpty(s.Name)).ToArray();
                                
                                // This covers the root container itself and all of its
                                // descendants. Each one gets the whole array, not only its own
                                // entries.
                                foreach (var chil in surface.FormSurface.RootContainer.EnumerateChildrenAndSelf())
                                {
                                    
                                    // Converters take the array as is, while other controls get a
                                    // FormDataDictionary built from it.
                                    if (chil is IControlDataToClientDataConverter chillDataConvertor)
                                    {
                                        chillDataConvertor.ClientData = serverClientData;
                                    }
                                    else
                                    {
                                        chil.SetControlValue(new TorveNor.Utilities.Data.FormDataDictionary(serverClientData.ToDictionary()));
                                    }
                                }
                                
                            }
                        }
                    }
                }
                // The selected row is restored separately from child data. A non-string value
                // becomes null through "as", which clears the selection.
                c = value.FirstOrDefault(t => t.Name == GetSelectedItemKey());
                if (c != null)
                {
                    this.selectedItemId = c.OutputValue as string;
                }
            }
        }
        /// <summary>
        /// Reflection reads ComponentId from the child's runtime type, and its text is copied into
        /// OriginalComponentId. The same instance is returned with its ComponentId unchanged.
        /// </summary>
        public override IFormComponent UpdateComponentId(IFormComponent child, string surfaceId)
        {
            PropertyInfo property = child.GetType().GetProperty("ComponentId");

            (child as SilverFormComponentBase).OriginalComponentId = property.GetValue(child).ToString();
            return child;
        }
        /// <summary>
        /// This key is shared by both ClientData accessors and ServerDataKeys. For ComponentId
        /// "rep1" it gives "rep1_selectedRowId".
        /// </summary>
        private string GetSelectedItemKey()
        {
            return ComponentId + "_selectedRowId";
        }

        /// <summary>
        /// This and the overrides that follow only add PropertyHidden; values pass through to base
        /// unchanged.
        /// </summary>
        [PropertyHidden()]
        public override bool AutoAddNewRow 
        { 
            get => base.AutoAddNewRow; 
            set => base.AutoAddNewRow = value; 
        }
        
        [PropertyHidden()]
        public override ShortcutInfo MoveDownShortcutKey
        {
            get => base.MoveDownShortcutKey;
            set => base.MoveDownShortcutKey = value;
        }
        [PropertyHidden()]
        public override ShortcutInfo MoveUpShortcutKey 
        { 
            get => base.MoveUpShortcutKey; 
            set => base.MoveUpShortcutKey = value; 
        }

        [PropertyHidden()]
        public override bool IsReadOnly 
        { 
            get => base.IsReadOnly; 
            set => base.IsReadOnly = value; 
        }

        [PropertyHidden()]
        public override string[] OptionalOnOutputs
        {
            get => base.OptionalOnOutputs; 
            set => base.OptionalOnOutputs = value; 
        }

        [PropertyHidden()]
        public override bool UseFormFont
        {
            get => base.UseFormFont; 
            set => base.UseFormFont = value; 
        }

        [PropertyHidden()]
        public override LabelAttributes Attributes
        {
            get => base.Attributes; 
            set => base.Attributes = value; 
        }

        [PropertyHidden()]
        public override string SelectedItemLineNumberDataName
        {
            get => base.SelectedItemLineNumberDataName;
            set => base.SelectedItemLineNumberDataName = value;
        }

        /// <summary>
        /// Height is tied to IsVerticalStack through the hide-by-value attribute, and storage stays
        /// in base.
        /// </summary>
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        [ClientOption]
        [PropertyClassification(20, "Height", new string[] { "Size and Tabs" })]
        [WritableValue]
        public override double RequestedHeight
        {
            get => base.RequestedHeight;
            set => base.RequestedHeight = value;
        }

        [ClientOption]
        [PropertyClassification(10, "Width", new string[] { "Size and Tabs" })]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        public override double RequestedWidth
        {
            get
            {
                // In a vertical stack the width reads as 1 whatever is stored. The setter still
                // stores its value, so 300 set earlier reads 1 while stacked and 300 again once
                // IsVerticalStack is false.
                return IsVerticalStack ? 1 : base.RequestedWidth;
            }
            set
            {
                base.RequestedWidth = value;
            }
        }

        [ClientOption]
        [PropertyHiddenByValue("SetMaxSize", true, false)]
        [PropertyClassification(10, "Maximum Width", new string[] { "Size and Tabs", "Maximum" })]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        public override double RequestedMaxWidth
        {
            get
            {
                // Infinite maximum width while stacked, together with the zero minimum below,
                // leaves width unbounded. The stored bounds return when stacking is turned off.
                return IsVerticalStack ? double.PositiveInfinity : base.RequestedMaxWidth;
            }
            set
            {
                base.RequestedMaxWidth = value;
            }
        }

        [ClientOption]
        [PropertyHiddenByValue("SetMinSize", true, false)]
        [PropertyClassification(10, "Minimum Width", new string[] { "Size and Tabs", "Minimum" })]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        public override double RequestedMinWidth
        {
            get
            {
                return IsVerticalStack ? 0 : base.RequestedMinWidth;
            }
            set
            {
                base.RequestedMinWidth = value;
            }
        }

        [ClientOption]
        [PropertyHiddenByValue("SetMaxSize", true, false)]
        [PropertyClassification(20, "Maximum Height", new string[] { "Size and Tabs", "Maximum" })]
        [WritableValue]
        public override double RequestedMaxHeight
        {
            get
            {
                return base.RequestedMaxHeight;
            }
            set
            {
                // Base stores the maximum first, then the same value is handed to
                // SetControlRequestedHeight.
                base.RequestedMaxHeight = value;
                this.SetControlRequestedHeight(value);
            }
        }

        /// <summary>
        /// The width is hidden from the grid but still carries ClientOption and WritableValue.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public override int NumberLineIndicatorWidth
        {
            get => base.NumberLineIndicatorWidth;
            set => base.NumberLineIndicatorWidth = value;
        }

        /// <summary>
        /// The base background colour is relabelled as the line indicator colour and tied to
        /// SelectionIndicatorType.VisualIndicator through the hide-by-value attribute.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Line Indicator Color", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("SelectionIndicatorType", SelectionIndicatorType.VisualIndicator, false)]
        public override DesignerColor DefaultBackgroundColor
        {
            get => base.DefaultBackgroundColor;
            set => base.DefaultBackgroundColor = value;
        }

        /// <summary>
        /// The base selection colour is relabelled as the selected line indicator colour, under the
        /// same SelectionIndicatorType condition.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Line Indicator Selected Color", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("SelectionIndicatorType", SelectionIndicatorType.VisualIndicator, false)]
        public override DesignerColor SelectionBackgroundColor
        {
            get => base.SelectionBackgroundColor;
            set => base.SelectionBackgroundColor = value;
        }
    }
}
