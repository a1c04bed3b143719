/*
 * Writes CMS content out to a published directory tree and reports the outcome of site
 * publication. PublishSite walks a site's page folders breadth-first. It first writes every
 * stylesheet into a css subdirectory, then calls PublishPage for each page, which writes the
 * page's content as default.html plus each attached document under the page's site path.
 * PublishSiteAsync only queues a PublishSiteThreadJob, which runs PublishSite and then calls one
 * of the two notification methods. Pages and stylesheets can also be published singly, and a
 * page's published directory can be deleted by site path.
 */
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.CMS.CSS;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
  using Document = TorveNor.ServiceLayer.Services.Document.Document;
  using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;

  internal class ContentPublisher
  {
    private static Log log = new Log("Service Layer");

    /// <summary>
    /// Resolves the page's SitePath relative to baseDir, creating the subdirectory when missing,
    /// then overwrites its files; files already there that no document writes again are left in
    /// place.
    /// </summary>
    public static void PublishPage(string pageId, IPublishedDirectory baseDir)
    {
      Folder page = Helper.GetPage(pageId);
      string sitePath = page.GetExtensionData<ContentData>().SitePath;
      // A null SitePath would leave no place to publish, so it fails before anything is written.
      if (sitePath == null)
        throw new Exception(string.Format("ContentData.SitePath cannot be null. Page id : '{0}'", page.FolderID));
      ContentPublisher.log.Debug("publishing page '{0}'", new object[1]
      {
        (object) sitePath
      });
      // Reuses an existing directory for the site path; only a missing one is created.
      IPublishedDirectory directory = baseDir.GetSubDirectory(sitePath);
      if (directory == null)
        directory = baseDir.CreateSubDirectory(sitePath);
      // CreateSubDirectory is checked again because the interface gives no guarantee of a non-null
      // result.
      if (directory == null)
        throw new Exception(string.Format("no directory was returned when creating '{0}' subdirectory", (object) sitePath));
      // Page content is read through ContentService under the current user context and written as
      // default.html.
      string content = ContentService.Instance.GetContentData(UserContextHolder.GetCurrent(), page.FolderID);
      ContentPublisher.log.Debug("publishing file '{0}' at subfolder '{1}'", new object[2]
      {
        (object) "default.html",
        (object) sitePath
      });
      directory.WriteFile("default.html", content);
      // Fetches every document whose entity folder is this page; a null result is treated as no
      // documents.
      Document[] documentArray = new ORM<Document>().Fetch(new WhereCondition[1]
      {
        (WhereCondition) new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, (object) page.FolderID)
        {
          FieldConverter = new KeyFieldConverter()
        }
      }, false, false) ?? new Document[0];
      int index = 0;
      while (index < documentArray.Length)
      {
        Document document = documentArray[index];
        FileData fileData = document.Data.GetFileData();
        // A document without file data is logged and skipped rather than stopping the remaining
        // files.
        if (fileData == null)
          ContentPublisher.log.Warn(string.Format("document '{0}' has no file data", (object) document.DocumentID));
        else
        {
          // File name is entity name plus type, e.g. EntityName "logo" with DocumentType "png"
          // gives "logo.png".
          string fileName = document.EntityName + "." + document.DocumentType;
          ContentPublisher.log.Debug("publishing file '{0}' at subfolder '{1}'", new object[2]
          {
            (object) fileName,
            (object) sitePath
          });
          // Null contents are written as an empty file.
          directory.WriteFile(document.EntityName + "." + document.DocumentType ?? "", fileData.Contents ?? new byte[0]);
        }
        ++index;
      }
    }

    /// <summary>
    /// Same SitePath resolution as PublishPage but never creates the directory, so the result is
    /// null when the page has no published directory yet.
    /// </summary>
    public static IPublishedDirectory GetPageDirectory(string pageId, IPublishedDirectory baseDir)
    {
      Folder page = Helper.GetPage(pageId);
      string sitePath = page.GetExtensionData<ContentData>().SitePath;
      if (sitePath == null)
        throw new Exception(string.Format("ContentData.SitePath cannot be null. Page id : '{0}'", page.FolderID));
      ContentPublisher.log.Debug("publishing page '{0}'", new object[1]
      {
        (object) sitePath
      });
      return baseDir.GetSubDirectory(sitePath);
    }

    /// <summary>
    /// Works on a stored site path rather than a page id; a missing directory is only logged, so
    /// deleting twice does not throw.
    /// </summary>
    public static void DeletePublishedPage(string pageSitePath, IPublishedDirectory baseDir)
    {
      if (string.IsNullOrEmpty(pageSitePath))
        throw new ArgumentException("pageSitePath cannot be null nor empty", "pageSitePath");
      ContentPublisher.log.Debug("deleting page '{0}'", new object[1]
      {
        (object) pageSitePath
      });
      IPublishedDirectory directory = baseDir.GetSubDirectory(pageSitePath);
      if (directory != null)
      {
        ContentPublisher.log.Debug(string.Format("deleting published directory for page '{0}'", (object) pageSitePath));
        // Recursive delete, so the files and subdirectories the directory still holds are removed
        // with it.
        directory.Delete(true);
      }
      else
        ContentPublisher.log.Debug(string.Format("no published directory exists for page '{0}'", (object) pageSitePath));
    }

    /// <summary>
    /// Refuses while the shared PublicationIsRunning flag is set and requires a current user with
    /// an account, whose id the job keeps for notifications. The job is queued to run now and does
    /// the publishing on its own.
    /// </summary>
    public static void PublishSiteAsync(string siteId, IPublishedDirectory baseDir)
    {
      if (PublishSiteThreadJob.PublicationIsRunning)
        throw new Exception("A site publication is already running.");
      if (UserContextHolder.GetCurrent() == null)
        throw new Exception("there's no current user");
      Account account = UserContextHolder.GetCurrent().GetAccount();
      if (account == null)
        throw new Exception("there's no current user account");
      ThreadJobService.AddToQueue(DateUtilities.Now(), (IThreadJob) new PublishSiteThreadJob(siteId, account.AccountID));
    }

    /// <summary>
    /// Publication order: css first, then the site page itself, then its descendant pages level by
    /// level through the queue.
    /// </summary>
    public static void PublishSite(string siteId, IPublishedDirectory baseDir)
    {
      Folder page = Helper.GetPage(siteId);
      if (!Helper.IsSite(page))
        throw new Exception(string.Format("page '{0}' is not a site", (object) page.FolderID));
      ContentPublisher.log.Debug("publishing site '{0}'", new object[1]
      {
        (object) page.EntityName
      });
      ContentPublisher.log.Debug("publishing css directory");
      ContentPublisher.PublishCssDirectory(baseDir);
      Queue<Folder> folderQueue = new Queue<Folder>();
      folderQueue.Enqueue(page);
      while (folderQueue.Count > 0)
      {
        Folder folder = folderQueue.Dequeue();
        ContentPublisher.PublishPage(folder.FolderID, baseDir);
        // Only subfolders recognized as pages are queued, so a non-page folder and everything
        // beneath it is not published.
        foreach (Folder subFolder in folder.GetSubFolder())
        {
          if (Helper.IsPage(subFolder))
            folderQueue.Enqueue(subFolder);
        }
      }
    }

    /// <summary>
    /// Writes every stored stylesheet as EntityName.css into css, creating that folder when absent;
    /// files already in css are not removed.
    /// </summary>
    private static void PublishCssDirectory(IPublishedDirectory baseDir)
    {
      IPublishedDirectory directory = baseDir.GetSubDirectory("css");
      if (directory == null)
        directory = baseDir.CreateSubDirectory("css");
      if (directory == null)
        throw new Exception("no directory was returned when creating 'css'");
      foreach (CssData cssData in new ORM<CssData>().Fetch(false, false))
      {
        ContentPublisher.log.Debug("publishing '{0}'.css", new object[1]
        {
          (object) cssData.EntityName
        });
        directory.WriteFile(cssData.EntityName + ".css", cssData.Data ?? new byte[0]);
      }
    }

    /// <summary>
    /// Publishes a single stylesheet into the same css folder that PublishCssDirectory fills,
    /// throwing EntityNotFoundException carrying the id and type name when the id matches no
    /// CssData.
    /// </summary>
    public static void PublishCss(string cssId, IPublishedDirectory baseDir)
    {
      if (string.IsNullOrEmpty(cssId))
        throw new ArgumentException("cssId cannot be null nor empty", "cssId");
      CssData cssData = new ORM<CssData>().Fetch(cssId, false, false);
      if (cssData == null)
        throw new EntityNotFoundException("CssData not found. Id=" + cssId)
        {
          EntityID = cssId,
          EntityTypeName = typeof (CssData).FullName
        };
      IPublishedDirectory directory = baseDir.GetSubDirectory("css");
      if (directory == null)
        directory = baseDir.CreateSubDirectory("css");
      if (directory == null)
        throw new Exception("no directory was returned when creating 'css'");
      ContentPublisher.log.Debug("publishing '{0}'.css", new object[1]
      {
        (object) cssData.EntityName
      });
      directory.WriteFile(cssData.EntityName + ".css", cssData.Data ?? new byte[0]);
    }

    /// <summary>
    /// Sends only when a notification type named "Site Published" exists; otherwise returns
    /// silently. The message goes both as an immediate popup to the given account and as a queued
    /// notification tied to the site and its entity folder.
    /// </summary>
    public static void SendSitePublishedNotification(string siteId, string accountId)
    {
      if (string.IsNullOrEmpty(siteId))
        throw new ArgumentException("siteId cannot be null nor empty", "siteId");
      if (string.IsNullOrEmpty(accountId))
        throw new ArgumentException("accountId cannot be null nor empty", "accountId");
      Folder page = Helper.GetPage(siteId);
      if (!Helper.IsSite(page))
        throw new Exception(string.Format("page '{0}' is not a site", (object) (page.FullPath ?? "")));
      NotificationType notificationTypeByName = NotificationService.Instance.GetNotificationTypeByName(UserContextHolder.GetCurrent(), "Site Published");
      if (notificationTypeByName == null)
        return;
      TorveNor.ServiceLayer.Services.Notifications.NotificationMessage message = new TorveNor.ServiceLayer.Services.Notifications.NotificationMessage();
      message.Subject = "Site Notification";
      message.Text = string.Format("Site '{0}' was successfully published", (object) (page.EntityName ?? ""));
      NotificationService.Instance.SendPopupNotificationToAccount(UserContextHolder.GetCurrent(), accountId, UserIdentifierType.AccountID, message);
      NotificationService.Instance.QueueNotification(UserContextHolder.GetCurrent(), notificationTypeByName.NotificationTypeID, siteId, page.EntityFolderID, message, new DateTime?());
    }

    /// <summary>
    /// Mirrors SendSitePublishedNotification, using the same "Site Published" type and returning
    /// silently without it, but with failure text.
    /// </summary>
    public static void SendSitePublishingFailedNotification(string siteId, string accountId)
    {
      if (string.IsNullOrEmpty(siteId))
        throw new ArgumentException("siteId cannot be null nor empty", "siteId");
      if (string.IsNullOrEmpty(accountId))
        throw new ArgumentException("accountId cannot be null nor empty", "accountId");
      Folder page = Helper.GetPage(siteId);
      if (!Helper.IsSite(page))
        throw new Exception(string.Format("page '{0}' is not a site", (object) (page.FullPath ?? "")));
      NotificationType notificationTypeByName = NotificationService.Instance.GetNotificationTypeByName(UserContextHolder.GetCurrent(), "Site Published");
      if (notificationTypeByName == null)
        return;
      TorveNor.ServiceLayer.Services.Notifications.NotificationMessage message = new TorveNor.ServiceLayer.Services.Notifications.NotificationMessage();
      message.Subject = "Site Notification";
      message.Text = string.Format("Site '{0}' failed to be published", (object) (page.EntityName ?? ""));
      NotificationService.Instance.SendPopupNotificationToAccount(UserContextHolder.GetCurrent(), accountId, UserIdentifierType.AccountID, message);
      NotificationService.Instance.QueueNotification(UserContextHolder.GetCurrent(), notificationTypeByName.NotificationTypeID, siteId, page.EntityFolderID, message, new DateTime?());
    }
  }
}
