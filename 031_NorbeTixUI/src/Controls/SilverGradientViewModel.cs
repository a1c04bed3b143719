/*
 * View model that edits the gradient stops of a DesignerColor held in a SilverGradientModel.
 * Initialize rebuilds the stop list from the color's gradient definition. The ICommand classes
 * below forward a bound parameter to the matching method: changing a stop's color through a color
 * dialog, removing a stop, or moving it one place up or down via SwitchColors.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls
{
    public class SilverGradientViewModel
    {
        public SilverGradientModel Model { get; set; }

        public SilverGradientViewModel() 
        {
            Model = new SilverGradientModel();
        }

        /// <summary>
        /// A null color leaves the model as it was; otherwise the stops are replaced with a fresh
        /// collection before copying, so earlier stops do not remain, and DesignerColor is set only
        /// after all stops are added.
        /// </summary>
        public void Initialize(DesignerColor designerColor)
        {
            if (designerColor == null)
                return;                  
            Model.GradientStops = new ObservableCollection<SilverGradientStop>();            
            foreach (var gradientStop in designerColor.GradientDefinition)
            { 
                Model.Add(gradientStop);
            }
            Model.DesignerColor = designerColor;
        }

        public void CreateNewGradientStop()
        {
            Model.Add(SilverGradientStop.DefaultGradient);
        }

        public void ChangeGradientStopColor(BrushPreview brushPreview)
        {
            DesignerGradient gradientStop = brushPreview.DataContext as DesignerGradient;                        
            // The dialog opens as a solid color preset to the stop's current color name.
            var color = new DesignerColor() { Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.SolidColor, ColorName = gradientStop.Color };                                                                                    
            var layer = new SilverDropDownLayer();
            var dlg = new SilverColorDialog();
            dlg.DesignerColor = color;                    
            dlg.ShowColors = true;
            dlg.ShowRecentColorOption = false;
            // Only the plain color choices are offered, since a gradient stop takes a single
            // color.
            dlg.ShowBrushes = dlg.ShowGradients = false;
            layer.Content = dlg;
            dlg.DialogClosed += (sender, e) =>
            {
                // The layer is closed on both OK and cancel; the color is written back only when
                // DialogResult is true.
                layer.Close();
                if (dlg.DialogResult)
                {
                    gradientStop.Color = dlg.DesignerColor.ColorName;
                    // The stop at Model.Index is updated only when that index is not -1.
                    if (Model.Index > -1)
                    {
                        Model.GradientStops[Model.Index].UpdateColor(gradientStop.Color);
                    }
                }
            };
            // The drop-down layer is anchored to the preview that was clicked.
            layer.Show(brushPreview, double.NaN, double.NaN, 0d, 0d, false, false, HorizontalAlignment.Left, VerticalAlignment.Top);
            dlg.Focus();                                                                                                       
        }

        public void RemoveGradient(DesignerGradient designerGradient)
        {
            Model.Remove(designerGradient);
        }

        public void MoveDesignerGradientUp(DesignerGradient designerGradient)
        {
            int index = Model.IndexOf(designerGradient);
            // The first stop cannot move up; for index 2 the stop is swapped with the one at index
            // 1.
            if (index > 0)
            {
                int newIndex = index - 1;
                Model.SwitchColors(index, newIndex);
            }
        }

        public void MoveDesignerGradientDown(DesignerGradient designerGradient)
        {
            int index = Model.IndexOf(designerGradient);
            // The last stop cannot move down; with 4 stops, index 3 stays where it is.
            if (index < Model.GradientStops.Count - 1)
            {
                int newIndex = index + 1;
                Model.SwitchColors(index, newIndex);
            }
        }

        /// <summary>
        /// Each read returns a new command object bound to this view model.
        /// </summary>
        public ICommand ChangeGradientColor
        {
            get { return new ChangeGradientColorCommand(this); }
        }

        public ICommand RemoveGradientColor
        {
            get { return new RemoveGradientColorCommand(this); }
        }

        public ICommand MoveGradientUp
        {
            get { return new MoveGradientUpCommand(this); }
        }

        public ICommand MoveGradientDown
        {
            get { return new MoveGradientDownCommand(this); }
        }
    }

    public class ChangeGradientColorCommand : ICommand
    {
        private SilverGradientViewModel viewModel;

        public ChangeGradientColorCommand(SilverGradientViewModel viewModel) 
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            // Execute reads the stop from the preview's DataContext, so any other parameter type
            // is refused.
            if (!(parameter is BrushPreview))
                return false;
            return viewModel.Model == null ? false : true;
        }

        public event System.EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            viewModel.ChangeGradientStopColor(parameter as BrushPreview);
        }

        private void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new System.EventArgs());
            }
        }
    }

    public class RemoveGradientColorCommand : ICommand
    {
        private SilverGradientViewModel viewModel;

        public RemoveGradientColorCommand(SilverGradientViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return parameter is DesignerGradient && viewModel.Model != null;
        }

        public event System.EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            viewModel.RemoveGradient(parameter as DesignerGradient);
        }

        private void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new System.EventArgs());
            }
        }
    }

    public class MoveGradientUpCommand : ICommand
    {
        private SilverGradientViewModel viewModel;

        public MoveGradientUpCommand(SilverGradientViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return parameter is DesignerGradient && viewModel.Model != null;
        }

        public event System.EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            viewModel.MoveDesignerGradientUp(parameter as DesignerGradient);
        }

        private void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new System.EventArgs());
            }
        }
    }
}
