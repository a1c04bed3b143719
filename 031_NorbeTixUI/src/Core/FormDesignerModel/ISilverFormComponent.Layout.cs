/*
 * Declares the contract for a form designer element: a stable id, an editable name, links to its
 * owning surface and container, an environment state, and requested size bounds.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public partial interface ISilverFormComponent : INotifyPropertyChanged
    {
        Guid ComponentId { get; }
        string ComponentName { get; set; }
        ISilverFormSurface Surface { get; set; }
        ISilverFormContainer Container { get; set; }

        void Initialize();

        SilverEnvironmentState EnvironmentState { get; }

        string GetInformation();

        double RequestedMinHeight { get; set; }
        double RequestedMinWidth { get; set; }

        double RequestedMaxHeight { get; set; }
        double RequestedMaxWidth { get; set; }

        double RequestedWidth { get; set; }
        double RequestedHeight { get; set; }
        /// <summary>
        /// Sets both dimensions in one call, as an alternative to assigning RequestedWidth and
        /// RequestedHeight separately.
        /// </summary>
        void SetSize(double width, double height);
    }
    public interface ISilverFormComponentEx : ISilverFormComponent, INotifyPropertyChanged
    {
        void RefreshValidation();
    }
}
