/*
 * Form data for a job that runs a command: the program to call and its argument text, grouped
 * under Command Job Information. The validation rules require the program and leave the arguments
 * optional. Each setter raises PropertyChanged through the base class.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// Settings form for the command job: the program and its arguments.
    /// </summary>
    [ValidationRules]
    public class CallCommandData : AbstractJobData
    {
        /// <summary>
        /// Leaves Provider null.
        /// </summary>
        public CallCommandData() { }

        /// <summary>
        /// Keeps the provider this form was built in, in the base Provider property.
        /// </summary>
        public CallCommandData(CompositeContextProvider provider)
        {
            this.Provider = provider;
        }

        private string commandline;
        [PropertyClassification(new string[] { "Command Job Information" }, "Command Line", 0)]
        [RequiredProperty("Commandline is Required Field")]
        public string Commandline
        {
            get
            {
                return commandline;
            }
            set
            {
                commandline = value;
                OnPropertyChanged("Commandline");
            }
        }

        /// <summary>
        /// Optional: it has no RequiredProperty, so it may stay null.
        /// </summary>
        private string commandlineargs;
        [PropertyClassification(new string[] { "Command Job Information" }, "Arguments", 1)]
        public string Commandlineargs
        {
            get
            {
                return commandlineargs;
            }
            set
            {
                commandlineargs = value;
                OnPropertyChanged("Commandlineargs");
            }
        }

    }
}
