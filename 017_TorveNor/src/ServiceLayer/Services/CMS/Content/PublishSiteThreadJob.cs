/*
 * Background job that publishes a whole site into the configured publishing directory and then
 * notifies the requesting account of success or failure. A static flag marks a publication in
 * progress. ContentPublisher.PublishSiteAsync checks it before queuing, and Run checks it again
 * before starting.
 */
using System;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
  using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;

  internal class PublishSiteThreadJob : IThreadJob
  {
    /// <summary>
    /// Shared across all jobs; set while PublishSite runs and cleared on both success and failure.
    /// </summary>
    public static bool PublicationIsRunning;
    private string siteId;
    private string accountId;
    private Log log = new Log("Service Layer");
    private string id = Guid.NewGuid().ToString();

    public string Id
    {
      get
      {
        return this.id;
      }
    }

    /// <summary>
    /// Checks up front that the id names a site, so an invalid id fails when queuing rather than
    /// when the job runs.
    /// </summary>
    public PublishSiteThreadJob(string siteId, string accountId)
    {
      if (string.IsNullOrEmpty(siteId))
        throw new ArgumentNullException("siteId");
      Folder page = Helper.GetPage(siteId);
      if (!Helper.IsSite(page))
        throw new Exception(string.Format("page '{0}' is not a site", (object) siteId));
      this.siteId = siteId;
      this.accountId = accountId;
    }

    public void Run()
    {
      if (PublishSiteThreadJob.PublicationIsRunning)
        throw new Exception("a site publication is already running...");
      this.log.LogDebug((object) null, "publishing site '{0}'", new object[1]
      {
        (object) this.siteId
      });
      try
      {
        PublishSiteThreadJob.PublicationIsRunning = true;
        ContentPublisher.PublishSite(this.siteId, (IPublishedDirectory) ContentService.GetPublishingDirectory());
        PublishSiteThreadJob.PublicationIsRunning = false;
      }
      catch (Exception ex1)
      {
        PublishSiteThreadJob.PublicationIsRunning = false;
        this.log.LogError((object) null, ex1, string.Format("error publishing site '{0}'", (object) this.siteId));
        try
        {
          ContentPublisher.SendSitePublishingFailedNotification(this.siteId, this.accountId);
        }
        catch (Exception ex2)
        {
          this.log.LogError((object) null, ex2, "error sending site publishing failed notification");
        }
        return;
      }
      this.log.LogDebug((object) null, "sending 'site published' notification");
      // Outside the try block, so an error sending this notification propagates from Run instead
      // of being logged here.
      ContentPublisher.SendSitePublishedNotification(this.siteId, this.accountId);
    }
  }
}
