using System.ComponentModel;

namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// This interface should be implemented by every component
    /// </summary>
    public interface IFormComponent
    {
        /// <summary>
        /// Identity of the component, with its display name below.
        /// </summary>
        string ComponentId { get; }
        string ComponentName { get; }
        
        /// <summary>
        /// Visibility of component. If this flag is set to false visibility of this component will be controlled by 
        /// visibility rule (IFormVisibilityRule)
        /// </summary>
        bool IsComponentVisible { get; set; }

        /// <summary>
        /// Default height that should be respected by all containers and layouts
        /// </summary>
        double RequestedHeight { get; }

        /// <summary>
        /// Default width that should be respected by all containers and layouts
        /// </summary>
        double RequestedWidth { get; set; }

        /// <summary>
        /// Absolute tabulation order
        /// </summary>
        int TabOrder { get; set; }

        /// <summary>
        /// Reference to parent container (if any)
        /// </summary>
        IFormContainer Container { get; set; }
        
        /// <summary>
        /// Contains reference to IFormSurface on which this component is placed
        /// </summary>
        IFormSurface Surface { get; set; }
    }
}
