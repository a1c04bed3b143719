using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.ComponentModel;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased
{
    /// <summary>
    /// Base of the behaviours a behaviour based control (an action button) can be given; the
    /// selected behaviour is edited embedded in the control's properties.
    /// </summary>
    [Writable]
    public abstract class BaseBehaviorProvider : INotifyPropertyChanged, IValidationSource
    {
        public BaseBehaviorProvider() : base()
        { }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public virtual ValidationIssue[] GetValidationIssues()
        {
            // Empty rather than null, so callers can iterate the result; behaviours with
            // settings add their own issues.
            return new ValidationIssue[0];
        }
    }
}
