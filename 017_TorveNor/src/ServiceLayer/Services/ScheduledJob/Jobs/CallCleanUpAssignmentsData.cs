using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// Settings of a clean up assignments job: completed assignments older than the given number
    /// of days are deleted or moved to a folder.
    /// </summary>
    [ValidationRules]
    public class CallCleanUpAssignmentsData : AbstractJobData
    {
        public CallCleanUpAssignmentsData() { }

        public CallCleanUpAssignmentsData(CompositeContextProvider provider)
        {
            this.Provider = provider;
        }

        private int olderThan;
        [PropertyClassification(new string[] { "Clean Up Assignments" }, "Completed More Than (Days) Ago", 0)]
        public int OlderThan
        {
            get { return olderThan; }
            set
            {
                olderThan = value;
                OnPropertyChanged("OlderThan");
            }
        }

        private MethodToCleanAssignment toBeDoneAfter;
        [PropertyClassification(new string[] { "Clean Up Assignments" }, "Then", 1)]
        public MethodToCleanAssignment ToBeDoneAfter
        {
            get { return toBeDoneAfter; }
            set
            {
                toBeDoneAfter = value;
                OnPropertyChanged("ToBeDoneAfter");
            }
        }

        private string folder;
        /// <summary>
        /// The folder the assignments move to; used only with MoveToFolder.
        /// </summary>
        [PropertyClassification(new string[] { "Clean Up Assignments" }, "Move To Folder", 2)]
        public string Folder
        {
            get { return folder; }
            set
            {
                folder = value;
                OnPropertyChanged("Folder");
            }
        }
    }
}
