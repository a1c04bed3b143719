/*
 * Reads, searches and creates knowledge-base items (FAQs, articles, external links, alerts and
 * internal links), each stored in its own table through ORM<T>, and merges them into
 * KnowledgeBaseItem arrays or flattened KnowledgeBaseResult rows. The overridden GetByID, GetAll
 * and Search register the caller's user context with UserContextHolder for the whole call and
 * unregister it in a finally block. Each Add method validates its arguments and saves the item
 * through the inherited Save. If a notification type with a matching name exists, it then builds
 * an HTML message and queues it through NotificationService, taking the folder path and URL from
 * FolderService. AddAlert can also schedule a hidden job through ScheduledJobService.
 * SearchKnowledeBaseItemsByType and GetUnHiddenAlerts build CompositeSelectStatement queries with
 * joins on folder and permission tables, while GetKnowledgeBaseItemsByFolder runs one filtered
 * fetch per item type.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using System.Data;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.KnowledgeBase
{
    /// <summary>
    /// Registers the class under the name "KnowledgeBaseService" against IKnowledgeBaseService, the
    /// same interface type that Instance asks ServicesHolder for.
    /// </summary>
    [AutoRegisterService("KnowledgeBaseService", typeof(IKnowledgeBaseService))]
    [RegisterUser]

    public class KnowledgeBaseService: BaseEntityService<KnowledgeBaseItem>, IKnowledgeBaseService
    {
        #region ServiceHolder
        /// <summary>
        /// Callers reach the service through this property rather than constructing it, so every
        /// caller goes through the same ServicesHolder lookup.
        /// </summary>
        public static IKnowledgeBaseService Instance
        {
            get
            {
                // Passes ServicesHolder a factory that constructs this class; the lookup key is
                // the IKnowledgeBaseService interface type.
                return ServicesHolder.GetService<IKnowledgeBaseService>(() => new KnowledgeBaseService());
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Looks the id up in five tables in a fixed order (FAQ, Article, ExternalLink, Alert,
        /// InternalLink) and returns the first match. If the same id existed in two tables, the
        /// earlier table in this order would win, for example an FAQ over an Article. Returns null
        /// when no table holds the id.
        /// </summary>
        public override KnowledgeBaseItem GetByID(AbstractUserContext userContext, string id)
        {
            // The context is registered before the try, so UnRegister in the finally only runs
            // once registration has succeeded; every ORM fetch below runs while the context is
            // registered.
            UserContextHolder.Register(userContext);

            try
            {
                // Holds at most one item, because each branch adds a single match and then stops
                // searching.
                List<KnowledgeBaseItem> knowledgeBase = new List<KnowledgeBaseItem>();

                ORM<FAQ> faqORM = new ORM<FAQ>();
                FAQ faq = faqORM.Fetch(id);
                // Each later table is queried only when all earlier ones returned null, so a hit
                // in the FAQ table costs one query and a miss everywhere costs five.
                if (faq == null)
                {
                    ORM<Article> articleORM = new ORM<Article>();
                    Article article = articleORM.Fetch(id);
                    if (article == null)
                    {
                        ORM<ExternalLink> extLinkORM = new ORM<ExternalLink>();
                        ExternalLink extLink = extLinkORM.Fetch(id);
                        if (extLink == null)
                        {
                            ORM<Alert> alertORM = new ORM<Alert>();
                            Alert alert = alertORM.Fetch(id);
                            if (alert == null)
                            {
                                ORM<InternalLink> intLinkORM = new ORM<InternalLink>();
                                InternalLink intLink = intLinkORM.Fetch(id);
                                // No table has the id, so null is returned; the finally block
                                // still unregisters the context.
                                if (intLink == null)
                                    return null;
                                else
                                    knowledgeBase.Add(intLink);
                            }
                            else
                                knowledgeBase.Add(alert);
                        }
                        else
                            knowledgeBase.Add(extLink);
                    }
                    else
                        knowledgeBase.Add(article);
                }
                else
                    knowledgeBase.Add(faq);

                // Reached only after exactly one item was added, so index 0 always exists here.
                return knowledgeBase.ToArray()[0];
            }
            finally
            {
                // Runs on success, on the null return and on any exception from the fetches, so
                // the context never stays registered after the call.
                UserContextHolder.UnRegister(userContext);
            }
        }

        /// <summary>
        /// Concatenates every item of all five types into one array, in the order FAQs, articles,
        /// external links, alerts, internal links. Documents are not included.
        /// </summary>
        public override KnowledgeBaseItem[] GetAll(AbstractUserContext userContext)
        {
            // Same registration pattern as GetByID: registered for the duration of the fetches and
            // removed in the finally block.
            UserContextHolder.Register(userContext);

            try
            {
                List<KnowledgeBaseItem> knowledgeBase = new List<KnowledgeBaseItem>();

                ORM<FAQ> faqORM = new ORM<FAQ>();
                // Each type's fetch passes the same false flag; its results are appended as one
                // block, so items stay grouped by type in the returned array.
                FAQ[] faqs = faqORM.Fetch(false);
                knowledgeBase.AddRange(faqs);

                ORM<Article> articleORM = new ORM<Article>();
                Article[] articles = articleORM.Fetch(false);
                knowledgeBase.AddRange(articles);

                ORM<ExternalLink> extLinkORM = new ORM<ExternalLink>();
                ExternalLink[] extLinks = extLinkORM.Fetch(false);
                knowledgeBase.AddRange(extLinks);

                ORM<Alert> alertORM = new ORM<Alert>();
                Alert[] alerts = alertORM.Fetch(false);
                knowledgeBase.AddRange(alerts);

                ORM<InternalLink> intLinkORM = new ORM<InternalLink>();
                InternalLink[] intLinks = intLinkORM.Fetch(false);
                knowledgeBase.AddRange(intLinks);

                // With all five tables empty, this returns an empty array rather than null.
                return knowledgeBase.ToArray();
            }
            finally
            {
                UserContextHolder.UnRegister(userContext);
            }
        }

        /// <summary>
        /// Runs one condition set against all five item tables and concatenates the hits in the
        /// order alerts, articles, internal links, external links, FAQs. This order differs from
        /// the one GetAll uses.
        /// </summary>
        public override KnowledgeBaseItem[] Search(AbstractUserContext userContext, string searchFor, QueryMatchType matchType)
        {
            UserContextHolder.Register(userContext);

            try
            {
                List<KnowledgeBaseItem> knowledgeBase = new List<KnowledgeBaseItem>();
                // The caller's matchType is applied to both name and description, and an item
                // matches if either field does. The single array is reused unchanged for every
                // table.
                WhereCondition[] whereConds = new WhereCondition[]
                {
                    new OrWhereSet(
                            new FieldWhereCondition("entity_name", matchType, searchFor),
                            new FieldWhereCondition("entity_description", matchType, searchFor))
                };

                ORM<Alert> alertORM = new ORM<Alert>();
                // The false flag is passed as in GetAll; each table's hits are appended as one
                // block.
                Alert[] alerts = alertORM.Fetch(whereConds, false);
                knowledgeBase.AddRange(alerts);

                ORM<Article> articleORM = new ORM<Article>();
                Article[] articles = articleORM.Fetch(whereConds, false);
                knowledgeBase.AddRange(articles);

                ORM<InternalLink> intLinkORM = new ORM<InternalLink>();
                InternalLink[] intLinks = intLinkORM.Fetch(whereConds, false);
                knowledgeBase.AddRange(intLinks);

                ORM<ExternalLink> extLinkORM = new ORM<ExternalLink>();
                ExternalLink[] extLinks = extLinkORM.Fetch(whereConds, false);
                knowledgeBase.AddRange(extLinks);

                ORM<FAQ> faqORM = new ORM<FAQ>();
                FAQ[] faqs = faqORM.Fetch(whereConds, false);
                knowledgeBase.AddRange(faqs);

                // Returns an empty array when nothing matches in any table.
                return knowledgeBase.ToArray();
            }
            finally
            {
                UserContextHolder.UnRegister(userContext);
            }
        }
        #endregion

        #region AdditionalServices

        #region Create
        /// <summary>
        /// Creates an FAQ entry
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="entityFolderID"></param>
        /// <param name="question"></param>
        /// <param name="answer"></param>
        public void AddFAQ(AbstractUserContext userContext, string entityFolderID, string question, string answer)
        {
            // Checks run in order, so the first invalid argument decides which exception is
            // thrown; a null context is reported before an empty folder id.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (string.IsNullOrEmpty(entityFolderID))
            {
                throw new ArgumentException("FolderId cannot be Null or Empty");
            }

            if (string.IsNullOrEmpty(question))
            {
                throw new ArgumentException("Question cannot be Null or Empty");
            }

            if (string.IsNullOrEmpty(answer))
            {
                throw new ArgumentException("Answer cannot be Null or Empty");
            }

            log.Debug("Creating a FAQ");
            // The question is stored as the item's name and the answer as its description, which
            // is why the notification subject below quotes the question.
            FAQ faq = new FAQ();
            faq.EntityName = question;
            faq.EntityDescription = answer;
            faq.EntityFolderID = entityFolderID;

            // Saving comes first, so if Save throws, no notification is built or queued. The
            // notification reads the item's KnowledgeBaseItemID after the save.
            this.Save(userContext, faq);

            //Notification
            NotificationType nt = NotificationService.Instance.GetNotificationTypeByName(userContext, "FAQ Created");
            // Notifications are optional: with no notification type named "FAQ Created", the FAQ
            // is still saved but nothing is queued.
            if (nt != null)
            {
                NotificationMessage notification = new NotificationMessage();
                notification.Subject = string.Format("'{0}' FAQ has been created.", faq.EntityName);
                StringBuilder creationText = new StringBuilder();

                // The body is a small HTML document listing the creator's email address, the
                // description and the folder path, in that order.
                creationText.AppendLine("<html><body>");
                creationText.Append("<p><span style=\"font-weight:bold\">Created by: </span><span>");
                creationText.Append(userContext.GetAccount().EmailAddress);
                creationText.Append("</span></p>");

                // In this method the answer was already rejected if empty, so the description
                // section is always written here.
                if(!string.IsNullOrEmpty(faq.EntityDescription))
                {
                    creationText.Append("<p><span style=\"font-weight:bold\">Description: </span></p>");
                    // Only the body's inner HTML of the stored description is embedded, so a full
                    // HTML document in the answer does not nest a second html/body pair.
                    creationText.Append(StringUtils.GetBodyInnerHtml(faq.EntityDescription));
                }
                creationText.Append("<p><span style=\"font-weight:bold\">Folder path: </span><span>");
                // The folder path is looked up once for the body text and again for FolderPath
                // below; both calls use the same folder id.
                creationText.Append(FolderService.Instance.GetByID(userContext, faq.EntityFolderID).FullPath);
                creationText.Append("</span></p>");
                creationText.Append("</body></html>");
                notification.Text = creationText.ToString();
                // Points the notification's action at this FAQ by its type and item id.
                notification.ActionEntities = new EntityReportAction[] { new EntityReportAction(typeof(FAQ), faq.KnowledgeBaseItemID) };
                notification.FolderId = faq.EntityFolderID;
                notification.FolderPath = FolderService.Instance.GetByID(userContext, faq.EntityFolderID).FullPath;
                notification.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, faq.EntityFolderID);
                // Queues rather than sends, passing the notification type id, the item id and the
                // folder id alongside the built message.
                NotificationService.Instance.QueueNotification(userContext, nt.NotificationTypeID, faq.KnowledgeBaseItemID, faq.EntityFolderID, notification);
            }
        }

        /// <summary>
        /// Creates an article entry
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="entityFolderID"></param>
        /// <param name="title"></param>
        /// <param name="description"></param>
        public void AddArticle(AbstractUserContext userContext, string entityFolderID, string title, string description)
        {
            // Same validation as AddFAQ: context, folder id, title and description must all be
            // present, checked in that order.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (String.IsNullOrEmpty(entityFolderID))
            {
                throw new ArgumentException("FolderId cannot be Null or Empty");
            }

            if (String.IsNullOrEmpty(title))
            {
                throw new ArgumentException("Title cannot be Null or Empty");
            }

            if (String.IsNullOrEmpty(description))
            {
                throw new ArgumentException("Description cannot be Null or Empty");
            }

            log.Debug("Creating an Article");
            // The title becomes the item's name and the description its description, the same
            // mapping AddFAQ uses for question and answer.
            Article article = new Article();

            article.EntityName = title;
            article.EntityDescription = description;
            article.EntityFolderID = entityFolderID;

            // Runs before the notification, so a failed save means nothing is queued.
            this.Save(userContext, article);

            //Notification
            NotificationType nt = NotificationService.Instance.GetNotificationTypeByName(userContext, "Article Created");

            // Without a notification type named "Article Created", the article is saved and the
            // method returns with nothing queued.
            if (nt != null)
            {
                NotificationMessage notification = new NotificationMessage();
                notification.Subject = string.Format("'{0}' Article has been created.", article.EntityName);
                StringBuilder creationText = new StringBuilder();

                creationText.AppendLine("<html><body>");
                creationText.Append("<p><span style=\"font-weight:bold\">Created by: </span><span>");
                creationText.Append(userContext.GetAccount().EmailAddress);
                creationText.Append("</span></p>");

                // The description was already validated as non-empty, so this section is always
                // present in the article notification.
                if (!string.IsNullOrEmpty(article.EntityDescription))
                {
                    creationText.Append("<p><span style=\"font-weight:bold\">Description: </span></p>");
                    creationText.Append(StringUtils.GetBodyInnerHtml(article.EntityDescription));
                }
                creationText.Append("<p><span style=\"font-weight:bold\">Folder path: </span><span>");
                creationText.Append(FolderService.Instance.GetByID(userContext, article.EntityFolderID).FullPath);
                creationText.Append("</span></p>");
                creationText.Append("</body></html>");
                notification.Text = creationText.ToString();
                // The action entity carries the Article type and the article's item id.
                notification.ActionEntities = new EntityReportAction[] { new EntityReportAction(typeof(Article), article.KnowledgeBaseItemID) };
                notification.FolderId = article.EntityFolderID;
                notification.FolderPath = FolderService.Instance.GetByID(userContext, article.EntityFolderID).FullPath;
                notification.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, article.EntityFolderID);
                // Arguments follow the same pattern as the other Add methods: type id, item id,
                // folder id, message.
                NotificationService.Instance.QueueNotification(userContext, nt.NotificationTypeID, article.KnowledgeBaseItemID, article.EntityFolderID, notification);
            }
        }

        /// <summary>
        /// Creates an external link entry
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="entityFolderID"></param>
        /// <param name="name"></param>
        /// <param name="url"></param>
        /// <param name="description"></param>
        public void AddLink(AbstractUserContext userContext, string entityFolderID, string name, string url, string description)
        {
            // Name and URL must be non-empty. The description only has to be non-null, so an empty
            // string is accepted.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (String.IsNullOrEmpty(entityFolderID))
            {
                throw new ArgumentException("FolderId cannot be Null or Empty");
            }

            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name cannot be Null or Empty");
            }

            if (String.IsNullOrEmpty(url))
            {
                throw new ArgumentException("URL cannot be Null or Empty");
            }

            // An empty description passes this check but is skipped by the description section of
            // the notification below.
            if (description == null)
            {
                throw new ArgumentNullException("description");
            }

            log.Debug("Creating an ExternalLink ");
            // Besides name, description and folder, an external link also stores the target URL.
            ExternalLink ExternalLink = new ExternalLink();

            ExternalLink.EntityName = name;
            ExternalLink.Url = url;
            ExternalLink.EntityDescription = description;
            ExternalLink.EntityFolderID = entityFolderID;

            // Saved before the notification so that nothing is queued for a link that failed to
            // save.
            this.Save(userContext, ExternalLink);

            //Notification
            NotificationType nt = NotificationService.Instance.GetNotificationTypeByName(userContext, "External Link Created");

            // Queued only when a notification type named "External Link Created" exists.
            if (nt != null)
            {
                NotificationMessage notification = new NotificationMessage();
                notification.Subject = string.Format("'{0}' External Link has been created.", ExternalLink.EntityName);
                StringBuilder creationText = new StringBuilder();

                creationText.AppendLine("<html><body>");
                creationText.Append("<p><span style=\"font-weight:bold\">Created by: </span><span>");
                creationText.Append(userContext.GetAccount().EmailAddress);
                creationText.Append("</span></p>");

                // An external link may have an empty description, so here the check can actually
                // skip the description section.
                if (!string.IsNullOrEmpty(ExternalLink.EntityDescription))
                {
                    creationText.Append("<p><span style=\"font-weight:bold\">Description: </span></p>");
                    creationText.Append(StringUtils.GetBodyInnerHtml(ExternalLink.EntityDescription));
                }
                creationText.Append("<p><span style=\"font-weight:bold\">Folder path: </span><span>");
                creationText.Append(FolderService.Instance.GetByID(userContext, ExternalLink.EntityFolderID).FullPath);
                creationText.Append("</span></p>");
                creationText.Append("</body></html>");
                notification.Text = creationText.ToString();
                // The action entity is typed as ExternalLink and refers to this link's item id.
                notification.ActionEntities = new EntityReportAction[] { new EntityReportAction(typeof(ExternalLink), ExternalLink.KnowledgeBaseItemID) };
                notification.FolderId = ExternalLink.EntityFolderID;
                notification.FolderPath = FolderService.Instance.GetByID(userContext, ExternalLink.EntityFolderID).FullPath;
                notification.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, ExternalLink.EntityFolderID);
               
                NotificationService.Instance.QueueNotification(userContext, nt.NotificationTypeID, ExternalLink.KnowledgeBaseItemID, ExternalLink.EntityFolderID, notification);
            }
        }

        /// <summary>
        /// Creates an alert entry
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="entityFolderID"></param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="hidefrom"></param>
        /// <param name="hideUntil"></param>
        public void AddAlert(AbstractUserContext userContext, string entityFolderID,
            string name, string description, DateTime? hidefrom, DateTime? hideUntil)
        {
            // Only the context, folder id and name are validated. The description and both hide
            // dates may be null.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (String.IsNullOrEmpty(entityFolderID))
            {
                throw new ArgumentException("FolderId cannot be Null or Empty");
            }

            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name cannot be Null or Empty");
            }


            // Unlike the other Add methods, this one writes no debug log entry.
            Alert alert = new Alert();

            alert.EntityName = name;
            // The item id is assigned here, before saving, because the scheduled job below must be
            // constructed with the alert's id before the alert is stored.
            alert.KnowledgeBaseItemID = SequentialGuid.NewGuid().ToString();
            alert.EntityDescription = description;
            alert.EntityFolderID = entityFolderID;
            // Both dates are stored on the alert, but only HideFrom leads to a schedule in this
            // method; HideUntil is just saved.
            alert.HideFrom = hidefrom;
            alert.HideUntil = hideUntil;
            // Created even when no hide-from date is given, so js is never null when its
            // JobScheduleID is read further down.
            JobSchedule js = new JobSchedule();
            NotificationType nt;

            // A schedule is created only when a hide-from date is supplied; without one, no call
            // is made to ScheduledJobService.AddJobSchedule.
            if (hidefrom.HasValue)
            {
                SpecifiedJobSchedule jSched = new SpecifiedJobSchedule();
                // The job is set to run once on the hide-from date through a SpecifiedJobSchedule
                // calendar.
                jSched.SpecifiedDate = hidefrom.Value;
                js.JobScheduleID = SequentialGuid.NewGuid().ToString();
                js.Calendar = jSched;
                // The schedule name is the alert name followed by "JobSchedule", so an alert named
                // "Outage" gets a schedule named "OutageJobSchedule".
                js.EntityName = string.Format("{0}{1}", name, "JobSchedule");
                js.EntityFolderID = entityFolderID;
                // The schedule is marked hidden, and its scheduled item is a KnowledgeBaseJob that
                // carries both the alert id and the schedule id.
                js.Hidden = true;
                js.ScheduledItem = new KnowledgeBaseJob(alert.KnowledgeBaseItemID, js.JobScheduleID);

                // The schedule is stored before the alert itself is saved.
                ScheduledJobService.Instance.AddJobSchedule(userContext, js);
            }

            // Links the alert to its schedule by id. When no hide-from date was given, the id is
            // whatever the fresh JobSchedule holds, because this method never set it.
            alert.JobscheduleId = js.JobScheduleID;
            this.Save(userContext, alert);

            // After saving, the code checks that the alert row now exists under the id assigned
            // above.
            ORM<Alert> orm = new ORM<Alert>();
            // If the alert is not found after the save, the schedule created for it is deleted so
            // it does not refer to an alert that was never stored.
            if (!orm.Exists(alert.KnowledgeBaseItemID))
                ScheduledJobService.Instance.Delete(userContext, js.JobScheduleID);

            //Notification
            nt = NotificationService.Instance.GetNotificationTypeByName(userContext, "Alert Created");

            // Queued only when a notification type named "Alert Created" exists.
            if (nt != null)
            {
                NotificationMessage notification = new NotificationMessage();
                notification.Subject = string.Format("'{0}' Alert has been created.", alert.EntityName);
                StringBuilder creationText = new StringBuilder();

                creationText.AppendLine("<html><body>");
                creationText.Append("<p><span style=\"font-weight:bold\">Created by: </span><span>");
                creationText.Append(userContext.GetAccount().EmailAddress);
                creationText.Append("</span></p>");

                // The description is not validated for alerts, so a null or empty one leaves out
                // the description section.
                if (!string.IsNullOrEmpty(alert.EntityDescription))
                {
                    creationText.Append("<p><span style=\"font-weight:bold\">Description: </span></p>");
                    creationText.Append(StringUtils.GetBodyInnerHtml(alert.EntityDescription));
                }
                creationText.Append("<p><span style=\"font-weight:bold\">Folder path: </span><span>");
                creationText.Append(FolderService.Instance.GetByID(userContext, alert.EntityFolderID).FullPath);
                creationText.Append("</span></p>");
                creationText.Append("</body></html>");
                notification.Text = creationText.ToString();
                // The action entity is typed as Alert and uses the id that was assigned before the
                // save.
                notification.ActionEntities = new EntityReportAction[] { new EntityReportAction(typeof(Alert), alert.KnowledgeBaseItemID) };
                notification.FolderId = alert.EntityFolderID;
                notification.FolderPath = FolderService.Instance.GetByID(userContext, alert.EntityFolderID).FullPath;
                notification.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, alert.EntityFolderID);
                NotificationService.Instance.QueueNotification(userContext, nt.NotificationTypeID, alert.KnowledgeBaseItemID, alert.EntityFolderID, notification);
            }
        }
        #endregion

        #region Search
        /// <summary>
        /// Finds FAQs using Text Search
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public FAQ[] SearchFAQ(AbstractUserContext userContext, string searchText)
        {
            // A null search text is rejected, but an empty string is accepted and passed on as the
            // search value.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (searchText == null)
            {
                throw new ArgumentNullException("searchText");
            }

            log.Debug("Searching for all the FAQs matching the search criteria");

            ORM<FAQ> orm = new ORM<FAQ>();
            // Matches FAQs whose name or description contains the text, ignoring case. This is the
            // same OR-of-two-fields shape as Search, with the match type fixed.
            return orm.Fetch(new WhereCondition[]
                {
                    new OrWhereSet(
                            new FieldWhereCondition("entity_name", QueryMatchType.ContainsWithoutCase, searchText),
                            new FieldWhereCondition("entity_description", QueryMatchType.ContainsWithoutCase, searchText))
                });
        }

        /// <summary>
        /// Finds Knowledge Base entries by type, and filters further by the query param fromDate etc.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="searchText"></param>
        /// <param name="emailAddress"></param>
        /// <param name="knowledgeBaseType"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public KnowledgeBaseResult[] SearchKnowledeBaseItemsByType(AbstractUserContext userContext, string searchText, string emailAddress, string[] knowledgeBaseType, DateTime? fromDate, DateTime? toDate, string folderId)
        {
            // Only the context is validated. Every other filter is optional, and each one is added
            // only when it has a value.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            DynamicORM dORM = new DynamicORM();

            // The query reads the shared header table aliased "ehd". Each field is given a column
            // alias, and rows are later read by those aliases ("Name", "Description",
            // "ModifiedDate", "ShortTypeName").
            CompositeSelectStatement.TableDefinition table = new CompositeSelectStatement.TableDefinition("entity_header_data");
            table.AliasName = "ehd";
            table.Fields.Add(new CompositeSelectStatement.FieldDefinition("id", "id", true));
            table.Fields.Add(new CompositeSelectStatement.FieldDefinition("entity_name", "Name", true));
            table.Fields.Add(new CompositeSelectStatement.FieldDefinition("entity_description", "Description", true));
            table.Fields.Add(new CompositeSelectStatement.FieldDefinition("modified_date", "ModifiedDate", true));
            table.Fields.Add(new CompositeSelectStatement.FieldDefinition("entity_type_short_name", "ShortTypeName", true));
            table.Fields.Add(new CompositeSelectStatement.FieldDefinition("created_by", "created_by", true));
            table.Fields.Add(new CompositeSelectStatement.FieldDefinition("created_on_date", "created_on_date", true));
            table.Fields.Add(new CompositeSelectStatement.FieldDefinition("modified_by", "modified_by", true));

            // The folder cross-reference table is joined only to restrict rows, so none of its
            // fields are selected.
            CompositeSelectStatement.TableDefinition folderTable = new CompositeSelectStatement.TableDefinition("folder_parent_xref", "fx");
            folderTable.AllFields = false;

            CompositeSelectStatement selectStatement = new CompositeSelectStatement(table);
            // Matches cross-reference rows whose parent is the requested folder.
            WhereCondition whereFolderId = new FieldWhereCondition("fx.folder_id", QueryMatchType.Equals, folderId)
            {
                FieldConverter = new KeyFieldConverter()
            };

            // Also matches cross-reference rows whose child is the requested folder itself.
            WhereCondition whereFolderChildId = new FieldWhereCondition("fx.child_folder_id", QueryMatchType.Equals, folderId)
            {
                FieldConverter = new KeyFieldConverter()
            };

            // Compares one column with another column rather than with a value, which ties each
            // header row to a cross-reference row through its folder id.
            WhereCondition fieldTables = new FieldWhereCondition("ehd.entity_folder_id", QueryMatchType.EqualsToOtherField, "fx.child_folder_id")
            {
                FieldConverter = new KeyFieldConverter()
            };

            // The join keeps an entity when its folder is the child in a cross-reference row that
            // has the requested folder as either parent or child.
            OrWhereSet whereFolders = new OrWhereSet(whereFolderId, whereFolderChildId);
            AndWhereSet whereClauses = new AndWhereSet(whereFolders, fieldTables);

            // Several cross-reference rows can join the same header row, and Distinct collapses
            // the resulting duplicate rows.
            selectStatement.Distinct = true;
            selectStatement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, folderTable, whereClauses));

            // Collects the optional text, creator and date filters; they are combined with AND.
            AndWhereSet whereConditionsAnd = new AndWhereSet();

            if (!string.IsNullOrEmpty(searchText))
            {
                // The text filter is a case-insensitive substring match on the name only. Unlike
                // Search, it does not look at the description.
                whereConditionsAnd.WhereConditions.Add(new FieldWhereCondition("entity_name", QueryMatchType.ContainsWithoutCase, searchText));
            }
            if (!string.IsNullOrEmpty(emailAddress))
            {
                // Creator filtering is a substring match on created_by, so a partial address also
                // matches.
                WhereCondition whereEmailAddress = new FieldWhereCondition("created_by", QueryMatchType.ContainsWithoutCase, emailAddress);
                whereConditionsAnd.WhereConditions.Add(whereEmailAddress);
            }

            AndWhereSet fromDateToDateSet = new AndWhereSet();

            // The date filters are grouped in their own AND set, which is added only when at least
            // one bound is present.
            if (fromDate != null || toDate != null)
            {
                if (fromDate != null)
                {
                    // The lower bound is inclusive.
                    fromDateToDateSet.WhereConditions.Add(new FieldWhereCondition("created_on_date", QueryMatchType.GreaterThanOrEqualTo, fromDate));
                }
                if (toDate != null)
                {
                    // The upper bound is exclusive, so passing midnight of one day as fromDate and
                    // midnight of the next as toDate selects items created on that one day.
                    fromDateToDateSet.WhereConditions.Add(new FieldWhereCondition("created_on_date", QueryMatchType.LessThan, toDate));
                }
                whereConditionsAnd.WhereConditions.Add(fromDateToDateSet);
            }

            // Each requested type name becomes an exact match on entity_type_short_name, and the
            // names are combined with OR, so ["FAQ","Alert"] matches either type.
            if (knowledgeBaseType != null && knowledgeBaseType.Length > 0)
            {
                List<WhereCondition> typeWhere = new List<WhereCondition>();
                foreach (string typeWeWant in knowledgeBaseType)
                {
                    WhereCondition oneType = new FieldWhereCondition("entity_type_short_name", QueryMatchType.Equals, typeWeWant);
                    typeWhere.Add(oneType);
                }

                OrWhereSet typesOR = new OrWhereSet(typeWhere.ToArray());
                AndWhereSet whereConditionsAndType = new AndWhereSet(whereConditionsAnd, typesOR);
                // With other filters present, the type OR is combined with them through AND;
                // without them, the type OR is the only added condition.
                if (whereConditionsAnd.WhereConditions.Count > 0)
                {
                    selectStatement.WhereConditions.WhereConditions.Add(whereConditionsAndType);
                }
                else
                {
                    selectStatement.WhereConditions.WhereConditions.Add(typesOR);
                }
            }
            else
            {
                // With no types requested, only the optional filters are added, whether or not any
                // of them were set.
                selectStatement.WhereConditions.WhereConditions.Add(whereConditionsAnd);
            }

            // The logical-delete condition from LogicalDeleteHelper, built for the "ehd" alias, is
            // always added on top of the filters.
            selectStatement.WhereConditions.WhereConditions.Add(LogicalDeleteHelper.GetDeletedWhere("ehd"));

            // Runs the composite select and returns the raw rows as a DataSet.
            DataSet ds = dORM.RunQuery(selectStatement);

            // A query that returns no DataSet ends the method with an ArgumentNullException naming
            // "ds".
            if (ds == null)
            {
                throw new ArgumentNullException("ds");
            }

            List<TorveNor.Data.ORMapper.EntityHeaderData> resultCollection = new List<EntityHeaderData>();
            if (ds.Tables != null && ds.Tables.Count > 0)
            {
                // Only the first result table is read. Nullable columns become null rather than
                // throwing on DBNull; a missing date becomes DateTime.MinValue in the header.
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // Each column is read by the alias set in the field definitions above, and a
                    // DBNull value becomes null.
                    string EntityName = (row.IsNull("Name") ? null : (string)row["Name"]);
                    string EntityDescription = (row.IsNull("Description") ? null : (string)row["Description"]);
                    string id = (row.IsNull("id") ? null : (string)row["id"]);
                    string ShortTypeName = (row.IsNull("ShortTypeName") ? null : (string)row["ShortTypeName"]);
                    string createdBy = (row.IsNull("created_by") ? null : (string)row["created_by"]);
                    DateTime? createdOnDate = (row.IsNull("created_on_date") ? null : (DateTime?)row["created_on_date"]);

                    string modifiedBy = (row.IsNull("modified_by") ? null : (string)row["modified_by"]);
                    DateTime? modifiedDate = (row.IsNull("ModifiedDate") ? null : (DateTime?)row["ModifiedDate"]);

                    resultCollection.Add(
                        new TorveNor.Data.ORMapper.EntityHeaderData()
                        {
                            EntityName = EntityName,
                            EntityDescription = EntityDescription,
                            Id = id,
                            ShortTypeName = ShortTypeName,
                            CreatedBy = createdBy,
                            CreatedOnDate = createdOnDate.GetValueOrDefault(),
                            ModifiedDate = modifiedDate.GetValueOrDefault(),
                            ModifiedBy = modifiedBy,
                        }
                        );
                }
            }

            // Copies the parsed header rows into an array before converting them to results.
            TorveNor.Data.ORMapper.EntityHeaderData[] searchResults = resultCollection.ToArray();

            List<KnowledgeBaseResult> kbResults = new List<KnowledgeBaseResult>();
            foreach (TorveNor.Data.ORMapper.EntityHeaderData ehd in searchResults)
            {
                KnowledgeBaseResult kbResult = new KnowledgeBaseResult();

                // Only the name, description, modified date, id and type reach the result. The
                // creator and creation fields read above are not copied.
                kbResult.EntityName = ehd.EntityName;
                kbResult.Description = ehd.EntityDescription;
                kbResult.ModifiedDate = ehd.ModifiedDate;
                kbResult.ID = ehd.Id;

                // Maps the stored short type name onto the enum. "ExternalLink" and "InternalLink"
                // become ExtLink and IntLink. Any other name leaves EntityType at the value
                // KnowledgeBaseResult starts with, because the switch has no default.
                switch (ehd.ShortTypeName)
                {
                    case "Article":
                        kbResult.EntityType = KnowledgeBaseType.Article;
                        break;
                    case "Document":
                        kbResult.EntityType = KnowledgeBaseType.Document;
                        break;
                    case "Alert":
                        kbResult.EntityType = KnowledgeBaseType.Alert;
                        break;
                    case "FAQ":
                        kbResult.EntityType = KnowledgeBaseType.FAQ;
                        break;
                    case "ExternalLink":
                        kbResult.EntityType = KnowledgeBaseType.ExtLink;
                        break;
                    case "InternalLink":
                        kbResult.EntityType = KnowledgeBaseType.IntLink;
                        break;
                }

                kbResults.Add(kbResult);
            }

            // Results keep the order in which rows came back from the query, since the select sets
            // no ordering.
            return kbResults.ToArray();
        }

        /// <summary>
        /// Finds Articles using the Text Search
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public Article[] SearchArticle(AbstractUserContext userContext, string searchText)
        {
            // A null search text is rejected and an empty one is passed through, as in SearchFAQ.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (searchText == null)
            {
                throw new ArgumentNullException("searchText");
            }

            log.Debug("Searching for all the Aticles matching the search criteria");

            ORM<Article> orm = new ORM<Article>();
            // Case-insensitive substring match on the article name or description, the same shape
            // as SearchFAQ.
            return orm.Fetch(new WhereCondition[]
                {
                    new OrWhereSet(
                            new FieldWhereCondition("entity_name", QueryMatchType.ContainsWithoutCase, searchText),
                            new FieldWhereCondition("entity_description", QueryMatchType.ContainsWithoutCase, searchText))
                });
        }

        /// <summary>
        /// Returns all Alerts that are not hidden.
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        public Alert[] GetUnHiddenAlerts(AbstractUserContext userContext)
        {
            // Returns alerts whose hidden flag is false and whose folder the current account may
            // view, newest modified first.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            // The account id of the current user restricts the permission view join below to that
            // user's rows.
            string accId = userContext.GetAccount().AccountID;
            ORM<Alert> orm = new ORM<Alert>();

            Type alertType = typeof(Alert);

            // The table name comes from the ORM entity attribute on Alert, so the query targets
            // the same table that ORM<Alert> uses.
            CompositeSelectStatement.TableDefinition queryTable = new CompositeSelectStatement.TableDefinition(ORMEntityAttribute.Of(alertType).GetTableName(alertType));
            queryTable.AllFields = true;
            queryTable.AliasName = "al";

            // The permission view and folder table only take part in joins and filtering; none of
            // their columns are selected.
            CompositeSelectStatement.TableDefinition accessView = new CompositeSelectStatement.TableDefinition("vwGetFolderPerms");
            accessView.AliasName = "acc";
            accessView.AllFields = false;

            CompositeSelectStatement.TableDefinition viewFolderTable = new CompositeSelectStatement.TableDefinition("entity_folder");
            viewFolderTable.AllFields = false;
            viewFolderTable.AliasName = "ef";

            var selectStatement = new CompositeSelectStatement(queryTable);

            // The first join links each alert to its folder row through the alert's
            // entity_folder_id.
            selectStatement.JoinList.Add(
                        new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, viewFolderTable,
                            new AndWhereSet(
                                    new FieldWhereCondition("ef.folder_id", QueryMatchType.EqualsToOtherField, "al.entity_folder_id") { FieldConverter = new KeyFieldConverter() }
                                )
                            )
                        );

            // The second join looks up permissions on the folder's security_folder_id rather than
            // on the folder itself, so access follows the security folder the folder points to.
            selectStatement.JoinList.Add(
                        new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, accessView,
                            new AndWhereSet(
                                    new FieldWhereCondition("acc.folder_id", QueryMatchType.EqualsToOtherField, "ef.security_folder_id")
                                )
                            )
                        );

            // Keeps only permission rows that allow viewing, for this account, on alerts whose
            // hidden column is false. The HideFrom and HideUntil dates are not checked here.
            selectStatement.WhereConditions.WhereConditions.Add(new FieldWhereCondition("acc.can_view", QueryMatchType.EqualsWithoutCase, true));
            selectStatement.WhereConditions.WhereConditions.Add(new FieldWhereCondition("acc.account_id", QueryMatchType.Equals, accId));
            selectStatement.WhereConditions.WhereConditions.Add(new FieldWhereCondition("al.hidden", QueryMatchType.EqualsWithoutCase, false));
            // Sorted newest first by modified date.
            selectStatement.OrderBy.Add("modified_date", ORMResultOrder.Descending);

            // ORM<Alert> turns the composite select into Alert objects.
            return orm.Fetch(selectStatement);
        }
        #endregion

        #region Get
        /// <summary>
        /// Returns the KnowledgeBaseItem in the folder specified.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public KnowledgeBaseResult[] GetKnowledgeBaseItemsByFolder(AbstractUserContext userContext, string folderId)
        {
            // Lists the items of six types that sit directly in one folder, as KnowledgeBaseResult
            // rows, in the order articles, FAQs, alerts, external links, internal links,
            // documents. Unlike the other public methods, this one does not check userContext.
            ORM<Article> articleORM = new ORM<Article>();
            ORM<FAQ> faqORM = new ORM<FAQ>();
            ORM<Alert> alertORM = new ORM<Alert>();
            ORM<ExternalLink> extLinkORM = new ORM<ExternalLink>();
            ORM<InternalLink> intLinkORM = new ORM<InternalLink>();
            ORM<TorveNor.ServiceLayer.Services.Document.Document> docORM = new ORM<TorveNor.ServiceLayer.Services.Document.Document>();
            FieldWhereCondition fieldCondFolder;

            // A null folder id selects items with no folder through an IsNull match instead of
            // comparing with null.
            if (folderId == null)
            {
                fieldCondFolder = new FieldWhereCondition("entity_folder_id", QueryMatchType.IsNull, null);
            }
            else
            {
                // A non-null folder id is compared as a key through KeyFieldConverter.
                fieldCondFolder = new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId)
                {
                    FieldConverter = new KeyFieldConverter()
                };
            }
            // The one folder condition object is placed in a separate list for each type's fetch.
            List<WhereCondition> whereCondList = new List<WhereCondition>();
            whereCondList.Add(fieldCondFolder);

            Article[] articles = articleORM.Fetch(whereCondList.ToArray());

            List<KnowledgeBaseResult> kbResultList = new List<KnowledgeBaseResult>();

            // An empty array just skips the copying; nothing else depends on it.
            if (articles.Length > 0)
            {
                foreach (var article in articles)
                {
                    KnowledgeBaseResult kbResult = new KnowledgeBaseResult();
                    kbResult.ID = article.KnowledgeBaseItemID;
                    kbResult.EntityFolderId = article.EntityFolderID;
                    kbResult.EntityName = article.EntityName;
                    kbResult.Description = article.EntityDescription;
                    kbResult.ModifiedDate = article.ModifiedDate;
                    // The result type is set from which table was queried, not read from the row.
                    kbResult.EntityType = KnowledgeBaseType.Article;
                    kbResultList.Add(kbResult);
                }
            }

            List<WhereCondition> whereCondList2 = new List<WhereCondition>();
            whereCondList2.Add(fieldCondFolder);

            FAQ[] faqs = faqORM.Fetch(whereCondList2.ToArray());

            if (faqs.Length > 0)
            {
                foreach (var faq in faqs)
                {
                    KnowledgeBaseResult kbResult = new KnowledgeBaseResult();
                    kbResult.ID = faq.KnowledgeBaseItemID;
                    kbResult.EntityFolderId = faq.EntityFolderID;
                    kbResult.EntityName = faq.EntityName;
                    kbResult.Description = faq.EntityDescription;
                    kbResult.ModifiedDate = faq.ModifiedDate;
                    kbResult.EntityType = KnowledgeBaseType.FAQ;
                    kbResultList.Add(kbResult);
                }
            }

            List<WhereCondition> whereCondList3 = new List<WhereCondition>();
            whereCondList3.Add(fieldCondFolder);
            // Alerts have an extra condition: only rows whose hidden column is false are listed,
            // so hidden alerts are left out of the folder view.
            whereCondList3.Add(new FieldWhereCondition("hidden", QueryMatchType.Equals, false));

            Alert[] alerts = alertORM.Fetch(whereCondList3.ToArray());

            if (alerts.Length > 0)
            {
                foreach (var alert in alerts)
                {
                    KnowledgeBaseResult kbResult = new KnowledgeBaseResult();
                    kbResult.ID = alert.KnowledgeBaseItemID;
                    kbResult.EntityFolderId = alert.EntityFolderID;
                    kbResult.EntityName = alert.EntityName;
                    kbResult.Description = alert.EntityDescription;
                    kbResult.ModifiedDate = alert.ModifiedDate;
                    kbResult.EntityType = KnowledgeBaseType.Alert;
                    kbResultList.Add(kbResult);
                }
            }

            List<WhereCondition> whereCondList4 = new List<WhereCondition>();
            whereCondList4.Add(fieldCondFolder);

            // External links and internal links are copied the same way as the other types.
            // EntityFolderId is assigned twice with the same value.
            ExternalLink[] exLinks = extLinkORM.Fetch(whereCondList4.ToArray());

            if (exLinks.Length > 0)
            {
                foreach (var exLink in exLinks)
                {
                    KnowledgeBaseResult kbResult = new KnowledgeBaseResult();
                    kbResult.ID = exLink.KnowledgeBaseItemID;
                    kbResult.EntityFolderId = exLink.EntityFolderID;
                    kbResult.EntityName = exLink.EntityName;
                    kbResult.Description = exLink.EntityDescription;
                    kbResult.ModifiedDate = exLink.ModifiedDate;
                    kbResult.EntityType = KnowledgeBaseType.ExtLink;
                    kbResult.EntityFolderId = exLink.EntityFolderID;
                    kbResultList.Add(kbResult);
                }
            }

            List<WhereCondition> whereCondList5 = new List<WhereCondition>();
            whereCondList5.Add(fieldCondFolder);

            InternalLink[] intLinks = intLinkORM.Fetch(whereCondList5.ToArray());

            if (intLinks.Length > 0)
            {
                foreach (var intLink in intLinks)
                {
                    KnowledgeBaseResult kbResult = new KnowledgeBaseResult();
                    kbResult.ID = intLink.KnowledgeBaseItemID;
                    kbResult.EntityFolderId = intLink.EntityFolderID;
                    kbResult.EntityName = intLink.EntityName;
                    kbResult.Description = intLink.EntityDescription;
                    kbResult.ModifiedDate = intLink.ModifiedDate;
                    kbResult.EntityType = KnowledgeBaseType.IntLink;
                    kbResult.EntityFolderId = intLink.EntityFolderID;
                    kbResultList.Add(kbResult);
                }
            }

            List<WhereCondition> whereCondList6 = new List<WhereCondition>();
            whereCondList6.Add(fieldCondFolder);

            // Documents come from the document service's table and are not KnowledgeBaseItems, so
            // their id is taken from DocumentID.
            TorveNor.ServiceLayer.Services.Document.Document[] documents = docORM.Fetch(whereCondList6.ToArray());

            if (documents.Length > 0)
            {
                foreach (var document in documents)
                {
                    KnowledgeBaseResult kbResult = new KnowledgeBaseResult();
                    kbResult.ID = document.DocumentID;
                    kbResult.EntityFolderId = document.EntityFolderID;
                    kbResult.EntityName = document.EntityName;
                    kbResult.Description = document.EntityDescription;
                    kbResult.ModifiedDate = document.ModifiedDate;
                    kbResult.EntityType = KnowledgeBaseType.Document;
                    kbResultList.Add(kbResult);
                }
            }

            // Returns an empty array when the folder holds none of the six types.
            return kbResultList.ToArray();
        }
        #endregion

        #region Update
        /// <summary>
        /// Creates an internal link: entityFolderID is the folder the link is stored in, and
        /// folderID is stored as the link's FolderID. Both must be non-empty.
        /// </summary>
        public void AddInternalLink(AbstractUserContext userContext, string entityFolderID, string name, string description, string folderID)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (String.IsNullOrEmpty(entityFolderID))
            {
                throw new ArgumentException("EntityFolderId cannot be null or empty");
            }

            // The name is required, but the description is not validated and may be null.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name cannot be null or empty");
            }

            if (String.IsNullOrEmpty(folderID))
            {
                throw new ArgumentException("FolderID cannot be null or empty");
            }

            log.Debug("Creating an InternalLink");
            // The target folder id goes into FolderID, while EntityFolderID places the link
            // itself, and the notification's folder details use EntityFolderID.
            InternalLink InternalLink = new InternalLink();

            InternalLink.EntityName = name;
            InternalLink.FolderID = folderID;
            InternalLink.EntityDescription = description;
            InternalLink.EntityFolderID = entityFolderID;

            // Saved before the notification so that a failed save queues nothing.
            this.Save(userContext, InternalLink);

            //Notification
            NotificationType nt = NotificationService.Instance.GetNotificationTypeByName(userContext, "Internal Link Created");

            // Queued only when a notification type named "Internal Link Created" exists.
            if (nt != null)
            {
                NotificationMessage notification = new NotificationMessage();
                notification.Subject = string.Format("'{0}' Internal Link has been created.", InternalLink.EntityName);
                StringBuilder creationText = new StringBuilder();

                creationText.AppendLine("<html><body>");
                creationText.Append("<p><span style=\"font-weight:bold\">Created by: </span><span>");
                creationText.Append(userContext.GetAccount().EmailAddress);
                creationText.Append("</span></p>");

                // A null or empty description leaves out the description section of the message.
                if (!string.IsNullOrEmpty(InternalLink.EntityDescription))
                {
                    creationText.Append("<p><span style=\"font-weight:bold\">Description: </span></p>");
                    creationText.Append(StringUtils.GetBodyInnerHtml(InternalLink.EntityDescription));
                }
                creationText.Append("<p><span style=\"font-weight:bold\">Folder path: </span><span>");
                creationText.Append(FolderService.Instance.GetByID(userContext, InternalLink.EntityFolderID).FullPath);
                creationText.Append("</span></p>");
                creationText.Append("</body></html>");
                notification.Text = creationText.ToString();
                // The action entity is typed as InternalLink and refers to this link's item id.
                notification.ActionEntities = new EntityReportAction[] { new EntityReportAction(typeof(InternalLink), InternalLink.KnowledgeBaseItemID) };
                notification.FolderId = InternalLink.EntityFolderID;
                notification.FolderPath = FolderService.Instance.GetByID(userContext, InternalLink.EntityFolderID).FullPath;
                notification.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, InternalLink.EntityFolderID);
                NotificationService.Instance.QueueNotification(userContext, nt.NotificationTypeID, InternalLink.KnowledgeBaseItemID, InternalLink.EntityFolderID, notification);
            }
        }
        #endregion
        #endregion

        #region Initialize
        /// <summary>
        /// The body is empty, so calling it has no effect.
        /// </summary>
        public void Initialize()
        {

        }
        #endregion
        #region Log
        /// <summary>
        /// Logger with the category "Service Layer", used for the debug messages in the Add and
        /// Search methods. It is an instance field, set when the service is constructed.
        /// </summary>
        private Log log = new Log("Service Layer");
        #endregion
    }
}
