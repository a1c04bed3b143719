/*
 * Holds the settings every scheduled job has (requeue on failure, create a task on failure, run on
 * startup) and raises PropertyChanged with the property's name each time one is set, so bound
 * editors refresh. Subclasses set Provider in their constructors and call OnPropertyChanged from
 * their own setters. These three settings carry order numbers 10 to 12 in the Job Information
 * group, above the 0 to 5 used by the job forms.
 */
using System.ComponentModel;
using TorveNor.Design.Properties;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// Base of the editable data of a scheduled job: the context provider the data was built in,
    /// the failure handling flags every job has, and the change notification the editors bind to.
    /// </summary>
    public abstract class AbstractJobData : INotifyPropertyChanged
    {
        /// <summary>
        /// All three flags default to false, so a new job neither requeues, creates a task nor runs
        /// at startup.
        /// </summary>
        private bool requeueFailedAction;
        private bool createTaskOnJobFailure;
        private bool runJobOnStartup;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set by the subclass constructors that take a provider; it stays null after the
        /// parameterless ones.
        /// </summary>
        protected CompositeContextProvider Provider { get; set; }

        [PropertyClassification(new string[] { "Job Information" }, "Requeue if Job Fails", 10)]
        public virtual bool RequeueFailedAction
        {
            get { return this.requeueFailedAction; }
            // The event is raised on every set, even when the value does not change.
            set
            {
                this.requeueFailedAction = value;
                OnPropertyChanged("RequeueFailedAction");
            }
        }

        [PropertyClassification(new string[] { "Job Information" }, "Create Task if Job Fails", 11)]
        public virtual bool CreateTaskOnJobFailure
        {
            get { return this.createTaskOnJobFailure; }
            set
            {
                this.createTaskOnJobFailure = value;
                OnPropertyChanged("CreateTaskOnJobFailure");
            }
        }

        [PropertyClassification(new string[] { "Job Information" }, "Run Job On Startup", 12)]
        public virtual bool RunJobOnStartup
        {
            get { return this.runJobOnStartup; }
            set
            {
                this.runJobOnStartup = value;
                OnPropertyChanged("RunJobOnStartup");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying to a local keeps a handler removed on another thread between the check and
            // the call from causing a null dereference.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
