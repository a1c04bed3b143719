/*
 * Batches strings that need translation and hands them to TranslationService in one call, about
 * thirty seconds after the first new string arrives. Add records a string only if it is not
 * already in the bag, and queues the shared instance with ThreadJobService only when no run is
 * pending. Run sends the distinct strings for the current user context, clears the pending flag
 * and replaces the bag, so later additions start a new batch.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
namespace TorveNor.ServiceLayer.Services.Translation
{
    internal class AddTranslationEntityJob : IThreadJob
    {
        private static AddTranslationEntityJob instance = null;
        private static bool isJobStarted = false;
        private Log log = new Log("AddTranslationEntityJob");

        private ConcurrentBag<string> stringsToTranslate = new ConcurrentBag<string>();

        #region IThreadJob implemenation
        public string Id
        {
            get
            {
                return "Add Translation Entity";
            }
        }
        /// <summary>
        /// the main code that runs at the first execution of this job
        /// </summary>
        public void Run( )
        {
            TranslationService.Instance.NeedsTranslation(UserContextHolder.GetCurrent(), stringsToTranslate.Distinct().ToArray());
            isJobStarted = false;
            stringsToTranslate = new ConcurrentBag<string>();
        }
        #endregion

        public void Add(string translationStrings)
        {
            if (!stringsToTranslate.Contains(translationStrings))
            {
                stringsToTranslate.Add(translationStrings);

                // isJobStarted is static, so a second Add inside the thirty-second window does not
                // queue the job again; its string joins the batch that the pending run sends.
                if (!isJobStarted)
                {
                    ThreadJobService.AddToQueue(DateTime.Now.AddSeconds(30), this);
                    isJobStarted = true;
                }
            }
        }

        public static AddTranslationEntityJob Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AddTranslationEntityJob();
                }
                return instance;
            }
        }
    }
}
