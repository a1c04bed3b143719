using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using System.ComponentModel;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;
using System.Collections.Specialized;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// Gradient stop color, offset and preview
    /// This class needs SL version because the ColorPicker doesn't have MVVM version (as .NET)
    /// The Preview is getting the color from ColorPicker (as the Brush data cannot be bound by the ColorPicker)
    /// </summary>
    public class SilverGradientStop : DesignerGradient
    {
        /// <summary>
        /// Reference to the current <code>SilverGradientModel</code>
        /// </summary>
        private SilverGradientModel model;
        /// <summary>
        /// Flag to indicate the first gradient stop, to disable the offset for this one (it always will be 0)
        /// </summary>
        private bool isFirst;
        /// <summary>
        /// Flag to indicate the last gradient stop, to disable the offset for this one (it always will be 1)
        /// </summary>
        private bool isLast;

        /// <summary>
        /// Parameterless constructor - used by the default control; 
        /// </summary>
        public SilverGradientStop()
        {
        }

        /// <summary>
        /// Normal constructor. The <code>DesignerGradient</code> is the base class for this one
        /// and it holds the Color and the Offset; they are copied in the public fields
        /// </summary>
        /// <param name="designerGradient"></param>
        /// <param name="model"></param>
        public SilverGradientStop(DesignerGradient designerGradient, SilverGradientModel model)
        {
            this.Color = designerGradient.Color;
            this.Offset = designerGradient.Offset;
            this.model = model;
        }

        /// <summary>
        /// Flag to indicate the first gradient stop in the collection
        /// </summary>
        public bool IsFirst
        {
            get
            {
                return isFirst;
            }
            set
            {
                isFirst = value;
                OnPropertyChanged("IsFirst");
            }
        }

        /// <summary>
        /// Flag to indicate the last gradient stop in the collection
        /// </summary>
        public bool IsLast
        {
            get
            {
                return isLast;
            }
            set
            {
                isLast = value;
                OnPropertyChanged("IsLast");
            }
        }

        /// <summary>
        /// Offset property - rounding the value to 2 after decimal - UI - should be 1
        /// If there is a model attached, check if the new value is valid in context of the gradient stop.
        /// Otherwise just assign the new value to the exiting Offset
        /// </summary>
        public double OffsetValue
        {
            get { return Offset; }
            set
            {
                // Offsets are rounded to two decimals before validation, so 0.456 is stored as
                // 0.46 and the neighbour check compares the rounded value.
                var normalizedValue = System.Math.Round(value, 2);
                if (model != null)
                {
                    // A value rejected by the neighbour check is dropped silently; the old Offset
                    // stays, but OffsetValue is still raised below so a bound editor snaps back to
                    // the kept value.
                    if (model.IsOffsetValid(this, normalizedValue))
                        Offset = normalizedValue;
                }
                else
                {
                    Offset = normalizedValue;
                }
                // Raised on both accepted and rejected values so the UI always re-reads the
                // current Offset.
                OnPropertyChanged("OffsetValue");
            }
        }

        /// <summary>
        /// Default gradient stop - when a new item is added
        /// </summary>
        public static DesignerGradient DefaultGradient
        {
            get
            {
                // A new stop sits at offset 1, so added stops start at the end of the gradient.
                return new DesignerGradient() { Color = "Black", Offset = 1 };
            }
        }

        /// <summary>
        /// Preview brush 
        /// Initially, we inited the brush with a recipe: SAME (Hex instead of Resource) - original, LIGHT and DARK
        /// But the ColorPicker is not aware of that. If we allow the recipies, then we will break the ColorPicker:
        /// Moving the indicator on the Horz and Vert sliders will not update the Hex value - any changes will be lost.
        /// Therefore, the hybrid version - ThemeEditorDialog works as normal. Then, for piker, when the Editor is used,
        /// we resolve the color (Recipe or Resource) to the full hex and use that for the brush.
        /// When the ThemeEditorDialog is used to update the Resources (or Colors), the ThemeService will do the work
        /// and will update all the recipes based on the new resource colors
        /// This has to be dynamic so the very first time the dialog is opened, all the colors are resolved.
        /// </summary>
        public Brush PreviewBrush
        {
            get
            {
                // Reads model.EditorContext below, so a stop built with the parameterless
                // constructor has no model and this getter cannot be used for it.
                var color = Color;
                // if we have an editor context, we need to resolve the color - if we pass the Recipe to the ColorPicker,
                // you will notice that updating HSV sliders will not update the resulting hex. 
                // But if we resolve the color, then the HSV sliders then work as intended
                if (model.EditorContext != null)
                    color = model.EditorContext.ResolveColor(Color);

                // the preview brush will be solid
                return new SolidColorBrush(color.GetColorFromString());
            }
        }

        /// <summary>
        /// When the color picker is updated, then call this one to update the Gradient color for this stop
        /// </summary>
        /// <param name="color"></param>
        public void UpdateColor(string color)
        {
            Color = color;
            // Color changes do not raise PreviewBrush on their own, so the preview is refreshed
            // here explicitly.
            OnPropertyChanged("PreviewBrush");
        }
    }

    /// <summary>
    /// A model/context to be able to share some information between the <code>SilverGradientViewModel</code>
    /// and the <code>SilverGradientStops</code>: knowning about the gradient stop index can alow the offset 
    /// to check for lower and high boundaries
    /// </summary>
    public class SilverGradientModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gradient stop index
        /// </summary>
        private int index;

        /// <summary>
        /// The gradient stops - updated by the ViewModel or the ControlModel
        /// </summary>
        private ObservableCollection<SilverGradientStop> gradientStops;

        /// <summary>
        /// The current designer color
        /// </summary>
        private DesignerColor designerColor;

        /// <summary>
        /// Handles cases when the Collection OR the items are updated
        /// Case scenario:
        /// - updating the collection: the control will not be updated. 
        /// To trigger an update on the control, we need to modify the promprty itself -> GradientStops
        /// </summary>
        public ObservableCollection<SilverGradientStop> GradientStops
        {
            get
            {
                return gradientStops;
            }
            set
            {
                // Unhook the previous collection first so a replaced collection no longer drives
                // this model.
                if (gradientStops != null)
                {
                    gradientStops.CollectionChanged -= OnGradientStopsCollectionChanged;
                    foreach (var item in gradientStops)
                        item.PropertyChanged -= OnSilverGradientModelPropertyChanged;
                }
                gradientStops = value;
                if (gradientStops != null)
                {
                    gradientStops.CollectionChanged += OnGradientStopsCollectionChanged;
                    foreach (var item in gradientStops)
                        item.PropertyChanged += OnSilverGradientModelPropertyChanged;
                    UpdateDesignerGradientsProperties();
                }
                // Replacing the whole collection is what the control observes; edits inside the
                // collection do not raise GradientStops.
                OnPropertyChanged("GradientStops");
                // CanRemoveGradient depends on the new collection's count, so it is raised
                // together with it.
                OnPropertyChanged("CanRemoveGradient");
            }
        }

        /// <summary>
        /// Handle changes to the collection itself and to each item -> the rest of the ViewModel will update and the Preview control will update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGradientStopsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Each added stop is watched so that its Color or Offset edits rebuild the
                // DesignerColor.
                foreach (var item in e.NewItems.Cast<DesignerGradient>())
                {
                    item.PropertyChanged += OnSilverGradientModelPropertyChanged;
                }
                // Adding or removing changes which stops are first and last, so the flags are
                // recomputed after every such change.
                UpdateDesignerGradientsProperties();
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in e.OldItems.Cast<DesignerGradient>())
                {
                    // Removed stops are unhooked so they stop rebuilding the DesignerColor after
                    // they leave the collection.
                    item.PropertyChanged -= OnSilverGradientModelPropertyChanged;
                }
                UpdateDesignerGradientsProperties();
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // this happens when swapping colors
                UpdateDesignerGradientsProperties();
            }
        }

        /// <summary>
        /// Check that the new offset lies between the offsets of the neighbouring gradient stops
        /// </summary>
        internal bool IsOffsetValid(SilverGradientStop gradientStop, double newValue)
        {
            // The first stop is only bounded above and the last only below; a stop that is both
            // first and last accepts any value.
            bool result = true;
            var index = GradientStops.IndexOf(gradientStop);

            if (!gradientStop.IsFirst)
            {
                // Strict comparison, so two stops can never share an offset; for neighbours at 0.2
                // and 0.6 only values from 0.21 to 0.59 are accepted after rounding.
                result &= newValue > GradientStops[index - 1].Offset;
            }
            if (!gradientStop.IsLast)
            {
                result &= newValue < GradientStops[index + 1].Offset;
            }
            return result;
        }

        /// <summary>
        /// Used when Swapping a color
        /// </summary>
        /// <param name="firstIndex"></param>
        /// <param name="secondIndex"></param>
        internal void SwitchColors(int firstIndex, int secondIndex)
        {
            // Only colours are exchanged; offsets stay with their positions, so the offset order
            // is kept.
            var old = GradientStops[firstIndex].Color;
            GradientStops[firstIndex].UpdateColor(GradientStops[secondIndex].Color);
            GradientStops[secondIndex].UpdateColor(old);
        }

        /// <summary>
        /// Handle changes in any properties - DesignerGradient.Color and DesignerGradient.Offset
        /// to update the rest of the collection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSilverGradientModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on any stop rebuilds the whole DesignerColor, including IsFirst
            // and IsLast changes.
            UpdateDesignerColor();
        }

        /// <summary>
        /// After the collection of gradient stops has been updated, recalculate the first and the last ones
        /// </summary>
        private void UpdateDesignerGradientsProperties()
        {
            for (int i = 0; i < GradientStops.Count; i++)
            {
                var item = GradientStops[i];
                // Recomputed from position, so these flags are correct only after this runs for
                // the current order.
                item.IsFirst = i == 0;
                item.IsLast = i == GradientStops.Count - 1;
            }
            OnPropertyChanged("CanRemoveGradient");
            UpdateDesignerColor();
        }

        /// <summary>
        /// Calculating a new DesignerColor that has to be passed back to the ViewModel
        /// </summary>
        private void UpdateDesignerColor()
        {
            // Nothing is rebuilt until a DesignerColor has been assigned, since Type and
            // GradientDirection are copied from it.
            if (designerColor == null)
                return;
            var updatedColor = new DesignerColor()
                                 {
                                     Type = this.designerColor.Type,
                                     GradientDirection = this.designerColor.GradientDirection,
                                     GradientDefinition = gradientStops.ToArray()
                                 };
            // Assigning through the property raises DesignerColor so the view model receives the
            // rebuilt value.
            DesignerColor = updatedColor;
        }

        /// <summary>
        /// When there is a new DesignerColor from the view model, this one has to be handled by the model
        /// </summary>
        public DesignerColor DesignerColor
        {
            get
            {
                return designerColor;
            }
            set
            {
                designerColor = value;
                OnPropertyChanged("DesignerColor");
            }
        }

        /// <summary>
        /// Gradient stop index
        /// </summary>
        public int Index { get => index; set => index = value; }

        /// <summary>
        /// Event handling
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notify any changes
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Flag to indicate if a gradient can be removed - bind only isEnabled to this one
        /// </summary>
        public bool CanRemoveGradient
        {
            get
            {
                // At least two stops must remain; with exactly two, removal is disabled.
                return GradientStops.Count > 2;
            }
        }

        /// <summary>
        /// Copying from another element? This should toogle to disable the combo
        /// </summary>
        private bool copyFrom;
        public bool CanCopyFromAnotherElement
        {
            get => copyFrom;
            set
            {
                copyFrom = value;
                OnPropertyChanged("CanCopyFromAnotherElement");
            }
        }

        /// <summary>
        /// The reference to the Editor - it can be null
        /// </summary>
        public ThemeEditorContext EditorContext { get => editorContext; set => editorContext = value; }
        private ThemeEditorContext editorContext;

        // Operations

        /// <summary>
        /// Adding a new gradient stop to the collection
        /// </summary>
        /// <param name="designerGradient"></param>
        public void Add(DesignerGradient designerGradient)
        {
            // The stop gets a reference to this model so its offset edits are checked against its
            // neighbours.
            var gradientStop = new SilverGradientStop(designerGradient, this);
            GradientStops.Add(gradientStop);
        }

        /// <summary>
        /// Remove a gradient stop from the existing collection.
        /// </summary>
        /// <param name="designerGradient"></param>
        public void Remove(DesignerGradient designerGradient)
        {
            // Found by colour and offset, not by reference, so a copy of a stop with equal values
            // removes the first matching stop.
            var index = IndexOf(designerGradient);
            // An unmatched stop is ignored without error.
            if (index > -1)
            {
                GradientStops.RemoveAt(index);
            }
        }

        /// <summary>
        /// Get the index of the color stop - not the real index as we have 2 properties that we need to check against
        /// We might need to check for the Offset only next time, in case the collection is modified.
        /// </summary>
        /// <param name="designerGradient"></param>
        /// <returns>index if found or -1 if not</returns>
        public int IndexOf(DesignerGradient designerGradient)
        {
            for (int i = 0; i < GradientStops.Count; i++)
            {
                // Offsets are compared exactly, so a value that differs only by rounding does not
                // match.
                if (GradientStops[i].Color == designerGradient.Color && GradientStops[i].Offset == designerGradient.Offset)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// From the collection, get a working DesignerColor - called when the Gradient is modified
        /// </summary>
        /// <returns></returns>
        public DesignerColor ToDesignerColor()
        {
            var designerColor = new DesignerColor()
                                 {
                                     Type = ThemeGradientType.Linear,
                                     GradientDirection = this.DesignerColor.GradientDirection,
                                     GradientDefinition = this.GradientStops.Select(item => new DesignerGradient() { Color = item.Color, Offset = item.Offset }).ToArray()
                                 };
            return designerColor;
        }
    }
}
