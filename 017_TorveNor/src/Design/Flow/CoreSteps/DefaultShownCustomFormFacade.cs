/*
 * Puts a subset of an AbstractCustomFormStep's settings in front of a property editor. Each
 * property reads and writes straight through to the wrapped step, so the facade keeps no state of
 * its own. It re-raises the step's PropertyChanged events as its own, so anything bound to the
 * facade refreshes when the step changes. The editor list also comes from the step.
 */
using System.ComponentModel;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// A Default CustomFormStep step facade that can be used to show the step as "Default" on the brick.
    /// </summary>
    public class DefaultShownCustomFormFacade : INotifyPropertyChanged, IObjectEditorSource
    {
        private AbstractCustomFormStep step;

        public DefaultShownCustomFormFacade(AbstractCustomFormStep step)
        {
            // Rejecting null here matters because the event subscription below and every property
            // accessor dereference the step.
            if (step == null)
                throw new System.ArgumentNullException("step");
            this.step = step;

            // Subscribing in the constructor means the facade forwards step changes for as long as
            // the step raises them.
            this.step.PropertyChanged += this.OnStepPropertyChanged;
        }

        private void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is passed on unchanged and the facade becomes the sender, so
            // listeners see the facade's property of the same name change.
            this.OnPropertyChanged(e.PropertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers attached, nothing is raised.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [LinkArrayEditor()]
        [PropertyClassification(50, "Outcomes", new []{"Inputs"})]
        public DefaultCustomFormStepOutcome[] Outcomes
        {
            get { return step.Outcomes; }
            // The array is handed to the step as given; the facade does not copy it.
            set { step.Outcomes = value; }
        }

        [PropertyClassification(5, "External System is Form Based", new []{"Inputs"})]
        public bool FormBased
        {
            get { return step.FormBased; }
            set { step.FormBased = value; }
        }

        [PropertyClassification(10, "Generate Service", new []{"Inputs"})]
        public bool GenerateServiceForStep
        {
            get { return step.GenerateServiceForStep; }
            set { step.GenerateServiceForStep = value; }
        }

        [PropertyHiddenByValue("GenerateServiceForStep", false, true)]
        [PropertyClassification(20, "Service Name", new []{"Inputs"})]
        public string ServiceName
        {
            get { return step.ServiceName; }
            set { step.ServiceName = value; }
        }

        public EditorInformation[] GetEditors()
        {
            return this.step.GetEditors();
        }
    }
}
