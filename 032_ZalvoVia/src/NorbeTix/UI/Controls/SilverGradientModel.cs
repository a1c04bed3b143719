/*
 * Keeps an editable list of gradient stops in step with a DesignerColor. Assigning GradientStops
 * moves the collection handler and the per-stop PropertyChanged handlers to the new list. After
 * that, adds, removes and replacements refresh each stop's IsFirst and IsLast and rebuild
 * DesignerColor, and a property change on any subscribed stop rebuilds it as well. Stops call back
 * into IsOffsetValid, so offsets stay strictly increasing along the list. DesignerColor must be
 * assigned for rebuilds to happen, because each rebuild copies its type and direction.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls
{
    public class SilverGradientModel : INotifyPropertyChanged
    {
        int index;
        ObservableCollection<SilverGradientStop> gradientStops;
        DesignerColor designerColor;

        bool copyFrom = false;
        #region Default Properities

        public ObservableCollection<SilverGradientStop> GradientStops
        {
            get 
            {                
                return gradientStops; 
            }
            set
            {
                // Handlers are detached from the outgoing list and its stops, so editing them no
                // longer rebuilds this model's colour.
                if ( gradientStops != null )
                {
                    gradientStops.CollectionChanged -= OnGradientStopsCollectionChanged;
                    foreach ( var gradient in gradientStops )
                        gradient.PropertyChanged -= OnSilverGradientModelPropertyChanged;
                }

                gradientStops = value;

                if ( gradientStops != null )
                {
                    gradientStops.CollectionChanged += OnGradientStopsCollectionChanged;
                    foreach ( var gradient in gradientStops )
                        gradient.PropertyChanged += OnSilverGradientModelPropertyChanged;
                    // Flags and colour are refreshed only for a non-null list, but both
                    // notifications below fire either way.
                    UpdateDesignerGradientsProperties();
                }

                OnPropertyChanged( "GradientStops" );
                OnPropertyChanged( "CanRemoveGradient" );
            }
        }

        private void OnGradientStopsCollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
        {
            // Here only stops added after the collection is assigned get a property handler; stops
            // already in an assigned collection are not subscribed here. Reset is not handled.
            if ( e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add )
            {
                foreach ( var gradient in e.NewItems.Cast<DesignerGradient>() )
                {
                    gradient.PropertyChanged += OnSilverGradientModelPropertyChanged;
                }
                UpdateDesignerGradientsProperties();
            }
            else if ( e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove )
            {
                foreach ( var gradient in e.OldItems.Cast<DesignerGradient>() )
                {
                    gradient.PropertyChanged -= OnSilverGradientModelPropertyChanged;
                }
                UpdateDesignerGradientsProperties();
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                UpdateDesignerGradientsProperties();
            }
        }


        /// <summary>
        /// Accepts newValue only if it lies strictly between the neighbouring stops' offsets; the
        /// first stop has no lower bound and the last has no upper bound. With stops at 0, 0.5 and
        /// 1, the middle stop may take 0.3 but not 0 or 1. The check relies on IsFirst and IsLast
        /// being current, which UpdateDesignerGradientsProperties maintains.
        /// </summary>
        internal bool IsOffsetValid(SilverGradientStop gradientStop, double newValue)
        {
            bool result = true;

            int i = GradientStops.IndexOf(gradientStop);

            if (!gradientStop.IsFirst)
            {
                result &= newValue > GradientStops[i - 1].Offset;
            }

            if (!gradientStop.IsLast)
            {
                result &= newValue < GradientStops[i + 1].Offset;
            }
            return result;
        }

        /// <summary>
        /// Swaps only the colours and leaves the offsets where they are, so stop order and the
        /// offset rule still hold.
        /// </summary>
        internal void SwitchColors(int firstIndex, int secondIndex)
        {
            string color = GradientStops[firstIndex].Color;
            GradientStops[firstIndex].Color = GradientStops[secondIndex].Color;
            GradientStops[secondIndex].Color = color;
        }

        /// <summary>
        /// Any property change on a subscribed stop leads to a rebuild of DesignerColor.
        /// </summary>
        private void OnSilverGradientModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateDesignerColor();
        }

        private void UpdateDesignerGradientsProperties()
        {
            // The flags follow list position: with three stops, index 0 is first and index 2 is
            // last, and a lone stop is both.
            for (int i = 0; i < GradientStops.Count; i++)
            {
                SilverGradientStop gradientStop = GradientStops[i];
                gradientStop.IsFirst = ( i == 0);
                gradientStop.IsLast = ( i == GradientStops.Count-1);
            }
            OnPropertyChanged( "CanRemoveGradient" );
            UpdateDesignerColor();
        }

        private void UpdateDesignerColor()
        {
            // Without a current DesignerColor there is no type or direction to copy, so nothing is
            // rebuilt.
            if ( designerColor == null )
                return;

            // ToArray copies the stop references into a new array, so the definition holds the
            // live stop objects, unlike ToDesignerColor, which copies their values.
            DesignerColor newDesignerColor = new DesignerColor(){ Type = designerColor.Type,  GradientDirection = designerColor.GradientDirection, GradientDefinition = gradientStops.ToArray()};

            // Assigned through the property so that the DesignerColor change notification fires.
            DesignerColor = newDesignerColor;
        }

        public DesignerColor DesignerColor
        {
            get
            {
                return designerColor;
            }
            set 
            {
                designerColor = value;

                OnPropertyChanged( "DesignerColor" );
            }
        }

        public int Index
        {
            get 
            { 
                return index; 
            }
            set 
            { 
                index = value; 
            }
        }
        #endregion

        public bool CanRemoveGradient
        {
            get
            {
                // Removal is allowed only while more than two stops exist, so at least two always
                // remain.
                return GradientStops.Count > 2;
            }
        }

        /// <summary>
        /// Set while the colour is copied from another element, to disable the element picker.
        /// </summary>
        public bool CanCopyFromAnotherElement
        {
            get
            {
                return copyFrom;
            }
            set
            {
                copyFrom = value;
                OnPropertyChanged( "CanCopyFromAnotherElement" );
            }
        }

        /// <summary>
        /// Adds a stop for the given gradient; the stop checks its offset edits against its
        /// neighbours through this model.
        /// </summary>
        public void Add(DesignerGradient designerGradient)
        {
            // Adding raises the collection's Add event, which subscribes the new stop and
            // refreshes the flags and the colour.
            GradientStops.Add(new SilverGradientStop(designerGradient, this));
        }

        /// <summary>
        /// Removes the first stop with the same colour and offset; an unmatched stop is ignored.
        /// </summary>
        public void Remove(DesignerGradient designerGradient)
        {
            int stopIndex = IndexOf(designerGradient);
            if (stopIndex > -1)
                GradientStops.RemoveAt(stopIndex);
        }

        /// <summary>
        /// Index of the stop with the same colour and offset (compared exactly), or -1.
        /// </summary>
        public int IndexOf(DesignerGradient designerGradient)
        {
            for (int i = 0; i < GradientStops.Count; i++)
            {
                if (GradientStops[i].Color == designerGradient.Color && GradientStops[i].Offset == designerGradient.Offset)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// A linear DesignerColor built from copies of the current stops, in the current direction.
        /// </summary>
        public DesignerColor ToDesignerColor()
        {
            // Type is always linear, whatever the current type is, and DesignerColor must be set
            // because its direction is read.
            return new DesignerColor()
            {
                Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.LinearGradient,
                GradientDirection = this.DesignerColor.GradientDirection,
                GradientDefinition = this.GradientStops.Select(item => new DesignerGradient() { Color = item.Color, Offset = item.Offset }).ToArray()
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged( string propertyName ) {
            if ( PropertyChanged != null )
                PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
        }
    }
}
