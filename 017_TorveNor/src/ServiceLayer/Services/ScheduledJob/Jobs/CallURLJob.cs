/*
 * Requests a stored URL with an HTTP GET each time the scheduler runs the item and blocks until
 * the response arrives. The url field is marked WritableValue, so it is persisted with the job.
 */
using System.Net.Http;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// Scheduled job that requests one URL with GET; a response that is not a success fails the
    /// run.
    /// </summary>
    [ValidationRules]
    [Writable]
    public class CallURLJob : IScheduledItem
    {
        private Log log = new Log("Scheduled Job");

        [WritableValue]
        private string url;

        public CallURLJob(string url)
        {
            this.url = url;
        }

        public CallURLJob()
        {}

        [PropertyClassification(new string[] { "URL Job Information" }, "URL", 0)]
        [RequiredProperty("URL is Required Field")]
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        public void RunScheduledItem()
        {
            log.Debug("Invoking url {0}", url);
            using (HttpClient client = new HttpClient())
            {
                // GetResult blocks the scheduler thread until the request completes.
                // EnsureSuccessStatusCode throws HttpRequestException for any status outside
                // 200–299, such as a 404, which fails the run; the response body is never read.
                client.GetAsync(url).GetAwaiter().GetResult().EnsureSuccessStatusCode();
            }
        }

        public override string ToString()
        {
            return string.Format("CallURLJob: {0}", url);
        }

        public string ShortTypeName { get { return "URL Job"; } }
        public bool IsHidden { get { return false; } }
    }
}
