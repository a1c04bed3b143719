/*
 * Holds the URL entered for a URL job. Its setter raises OnPropertyChanged with "Url" so listeners
 * on the AbstractJobData base see the edit, and the value is marked required.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// Settings form for the URL job.
    /// </summary>
    [ValidationRules]
    public class CallURLData : AbstractJobData
    {
        public CallURLData() { }

        /// <summary>
        /// Sets the inherited Provider; the parameterless constructor leaves it unset.
        /// </summary>
        public CallURLData(CompositeContextProvider provider)
        {
            this.Provider = provider;
        }

        private string url;
        [PropertyClassification(new string[] { "URL Job Information" }, "URL", 0)]
        [RequiredProperty("URL is Required Field")]
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
                OnPropertyChanged("Url");
            }
        }

    }
}
