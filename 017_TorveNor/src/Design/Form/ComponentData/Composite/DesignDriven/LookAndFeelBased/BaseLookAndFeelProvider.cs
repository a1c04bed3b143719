/*
 * Base class for look-and-feel providers: it stores the id of the owning component, offers a
 * change event for derived classes to raise, and reports validation issues, none by default.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.ComponentModel;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased
{
    [Writable]
    public abstract class BaseLookAndFeelProvider : INotifyPropertyChanged, IValidationSource
    {
        public const string DataCategoryName = "Look And Feel";

        /// <summary>
        /// Property grid category of the look-and-feel settings of the derived providers.
        /// </summary>
        protected const string PROPERTY_CATEGORY_LOOK_AND_FEEL = DataCategoryName;

        public BaseLookAndFeelProvider() : base()
        { }

        public BaseLookAndFeelProvider(string owningComponentId)
        {
            this.OwningComponentId = owningComponentId;
        }

        private string owningComponentId;
        [PropertyHidden]
        [WritableValue]
        public string OwningComponentId
        {
            get { return this.owningComponentId; }
            // Unlike the CSS class provider's setters, this one raises no PropertyChanged, so
            // listeners are not told when the owner id changes.
            set
            {
                this.owningComponentId = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Derived classes pass the changed property's name; when nobody has subscribed, nothing is
        /// raised.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns an empty array rather than null, so callers can loop over the result without a
        /// null check; derived providers override this to report their own issues.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            return new ValidationIssue[0];
        }
    }
}
