/*
 * Keeps a process-wide registry of registration categories, each holding factories that create new
 * design elements in a folder, and answers gallery queries for category names, factory names,
 * items and creation. The registry is one static list that EnsureCommonFactories fills once, under
 * a lock, with built-in categories for flows, rules, forms, reports, data types and text merge.
 * The public and internal methods that touch the list call it first, so the built-ins are present
 * before anything else is added or read. Categories are matched by name only, so several category
 * objects can share one name and their factories are merged when queried. Creation walks the
 * matching categories and factories in registration order and returns the first non-null result,
 * queuing a page-created notification when that result is a page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ComponentData;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.RuleChaining;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage.CreateRegistration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Newtonsoft.Json;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{

    /// <summary>
    /// Static facade over the shared category list; categories and factories are only added, never
    /// removed, and both are matched by their Name string.
    /// </summary>
    public static class NewRegistrationFactories
    {
        private static readonly Log log = new Log(typeof(NewRegistrationFactories));

        /// <summary>
        /// Null means the built-in set has not been built yet; EnsureCommonFactories uses that as
        /// its "already done" flag. Order of entries matters because creation returns the first
        /// factory that produces a result.
        /// </summary>
        static List<INewRegistrationCategory> categories = null;

        /// <summary>
        /// Serialises the one-time build so two first callers cannot both see null and build the
        /// list twice.
        /// </summary>
        static object lockObject = new object();

        /// <summary>
        /// Builds the built-in categories once; later calls return at the null check without work.
        /// </summary>
        private static void EnsureCommonFactories()
        {
            lock (lockObject)
            {
                if (categories != null)
                {
                    return;
                }
                // The list is assigned before any registration because RegisterFactoryInternal
                // reads it; it is assigned inside the lock, so other threads block until the whole
                // set is built.
                categories = new List<INewRegistrationCategory>();

                // The Flow category gets two "Primary" factories (flow and simple flow) plus a
                // favorites factory; factories sharing a name are merged into one entry by
                // GetFactories.
                RegisterFactoryInternal(ElementType.Flow.ToString(),
                    new SimpleRegistrationFactory("Primary", ElementType.Flow)
                    {
                        IncludeTemplates = false,
                        IncludeBehaviors = true,
                        ItemCategory = "Default",
                        BehavioursListGetter = () => new[]
                        {
                            new TypeDisplayItem(typeof(DefaultFlowBehavior), "Flow")
                        }
                    },
                    
                        new SimpleRegistrationFactory("Primary", ElementType.SimpleFlow)
                        {
                            ForceDefault = false,
                            IncludeTemplates = false,
                            IncludeBehaviors = true,
                            ItemCategory = "Simple",
                            BehavioursListGetter = () => new[]
                            {
                                new TypeDisplayItem(typeof(SimpleFlow), "Simple Flow") 
                            }                            
                        },
                    new FavoriteRegistrationFactory(ElementType.Flow.ToString())
                    );

                // Adds one factory per behavior category of each listed element type to the same
                // Flow category created just above, so these follow the hand-built factories in
                // creation order.
                RegisterBehaviors(ElementType.Flow.ToString(),
                    new ElementType[]
                    {
                        ElementType.AgentFlow,
                        ElementType.SimpleFlow,
                        ElementType.Flow                                  
                    });

                // Here behaviors are registered before the hand-built Rule factories, so the
                // behavior-group factories come first in the Rule category's factory list and win
                // on a shared factory name in CreateNewRegistration.
                RegisterBehaviors(ElementType.Rule.ToString(),
                    new ElementType[]
                    {
                        ElementType.Rule,
                        ElementType.TruthTable,
                        ElementType.RuleTable,
                        ElementType.MatrixRule,
                        ElementType.RuleChain
                    });

                // All of these join the Rule category that RegisterBehaviors has just created,
                // since RegisterFactoryInternal reuses an existing category of the same name. The
                // last two build Flow elements but are offered under Rule.
                RegisterFactoryInternal(ElementType.Rule.ToString(),
                    new SimpleRegistrationFactory("Primary", ElementType.Rule)
                    {
                        ForceDefault = false,
                        IncludeBehaviors = true,
                        IncludeTemplates = false,
                        ItemCategory = "Statement Rule",
                        BehavioursListGetter = () => new[]
                        {
                            new TypeDisplayItem(typeof(DefaultRuleBehavior), "Statement Rule")
                        }
                    },
                    new SimpleRegistrationFactory("Primary", ElementType.TruthTable)
                    {
                        ForceDefault = false,
                        IncludeBehaviors = true,
                        IncludeTemplates = false,
                        ItemCategory = "Truth Table",
                        BehavioursListGetter = () => new[]                        
                        {
                            new TypeDisplayItem(typeof(DefaultTruthTableBehaviour), "Truth Table")
                        }
                    },
                    new FavoriteRegistrationFactory(ElementType.Rule.ToString()),
                    new SimpleRegistrationFactory("Primary", ElementType.MatrixRule)
                    {
                        IncludeBehaviors = true,
                        IncludeTemplates = false,
                        ForceDefault = false,
                        ItemCategory = "Matrix Rule",
                        BehavioursListGetter = () => new[]
                        {
                            new TypeDisplayItem(typeof(DefaultMatrixRuleBehavior), "Matrix Rule")
                        }
                    },
                     new SimpleRegistrationFactory("Secondary", ElementType.RuleChain)
                     {
                         IncludeTemplates = false,
                         BehavioursListGetter = () => new[]
                         {
                             new TypeDisplayItem(typeof(RuleChainingFlowBehavior),"Rule Chain")
                         },
                         ItemCategory = "Rule Chain"
                     },
                    new SimpleRegistrationFactory("Rule Extension", ElementType.Flow)
                    {
                        BehavioursListGetter = () => new[]
                        {
                            new TypeDisplayItem(typeof(EvaluateRuleFlowBehavior), "Sequential Rule Extension [Flow]")
                        }
                    },
                    new SimpleRegistrationFactory("Sequential Rule", ElementType.Flow)
                    {
                        BehavioursListGetter = () => new[]
                        {
                            new TypeDisplayItem(typeof(SequentialRuleFlowBehavior), "Sequential Rule"),
                            new TypeDisplayItem(typeof(TrueFalseSequentialRule), "Sequential Rule [True/False]")
                        }
                    }
                );

                // Adds a second, separate "Rule" category object; it shares the name, so queries
                // for "Rule" combine its factories with those of the category above.
                RegisterCategoryInternal(
                    new FilteredActionCategory("Rule", action =>
                    {
                        // Only a create-rule action with a blank subcategory and the exact name
                        // "Expression" gets a label; every other action yields null.
                        if (action.Category == Constants.ACTION_CATEGORY_CREATE_RULE && string.IsNullOrWhiteSpace(action.SubCategory) &&
                                    action.Name == "Expression")
                        {
                            return "Expression";
                        }

                        return null;
                    })
                );

                // The Page factory appears twice here, once under "Primary" and once under its own
                // "Page/Dashboard" name, so a page can be reached from both entries.
                RegisterFactoryInternal(ElementType.Form.ToString(),
                    new FavoriteRegistrationFactory(ElementType.Form.ToString()),
                    new SimpleRegistrationFactory("Primary", ElementType.Form)
                    {
                        ForceDefault = false,
                        IncludeBehaviors = true,
                        IncludeTemplates = false,
                        ItemCategory = "Normal Form", 
                        BehavioursListGetter = () => new[]
                        {
                            new TypeDisplayItem(typeof(ComponentData.DefaultFormBehavior), "Form") 
                        }
                    },
                    new SimpleRegistrationFactory("Primary", ElementType.Page)
                    {
                        ForceDefault = true,
                        IncludeBehaviors = false,
                        IncludeTemplates = false,
                        ItemCategory = "Page/Dashboard"
                    },
                    new SimpleRegistrationFactory("Page/Dashboard", ElementType.Page)
                    {
                        ForceDefault = true,
                    }
                );

                // Having an instance of the behavior doesn't seem very rest friendly, but just try to find what the next call will look like
                var categoryObj = TypeUtilities.InvokeInstanceFunc(typeof(ComponentData.DefaultFormBehavior), (IDesignerBehavior i) => i.Category);
                var behaviorName = TypeUtilities.InvokeInstanceFunc(typeof(ComponentData.DefaultFormBehavior), (IDesignerBehavior i) => i.Name);
               
                // The factory name is the Category value and the display name the Name value read
                // from the behavior instance above, so renaming them on the behavior changes this
                // factory's name. This factory is appended to the same Form category.
                RegisterFactoryInternal(ElementType.Form.ToString(),
                new SimpleRegistrationFactory(categoryObj, ElementType.Form)
                {
                    BehavioursListGetter = () => new[]
                    {
                        new TypeDisplayItem(typeof(ComponentData.DefaultFormBehavior), behaviorName) 
                    }
                });


                // Each form-like element type contributes one factory per behavior category, named
                // by that category or "Default".
                RegisterBehaviors(ElementType.Form.ToString(),
                    new ElementType[]
                    {
                                ElementType.SimpleForm,
                                ElementType.FormBackground,
                                ElementType.EndForm,
                                ElementType.UserControl,
                                ElementType.UserControlRepeater,
                                ElementType.SimpleFormRepeater
                    });

                // The three checks are tried in order and the first match wins; for example a
                // create-form action whose SubCategory is "Add Javascript Control" and whose name
                // is "Create Data Form Project [Auto Stored]" is labelled "Javascript Control".
                RegisterCategoryInternal(
                    new FilteredActionCategory("Form", action =>
                    {
                        if (action.Category == Constants.ACTION_CATEGORY_CREATE_FORM && string.IsNullOrWhiteSpace(action.SubCategory) &&
                                    action.Name == "Create External Form Reference")
                        {
                            return "External Form Reference";
                        }

                        // Unlike the first check, this one ignores the action name, so any action
                        // in that subcategory matches.
                        if (action.Category == Constants.ACTION_CATEGORY_CREATE_FORM && action.SubCategory == "Add Javascript Control")
                        {
                            return "Javascript Control";
                        }

                        // This check ignores SubCategory and matches on the full action name
                        // alone.
                        if (action.Category == Constants.ACTION_CATEGORY_CREATE_FORM && action.Name == "Create Data Form Project [Auto Stored]")
                        {
                            return "Data Form";
                        }

                        return null;
                    })
                );

                // Report repeats the Page factories used under Form, so pages can be created from
                // either category.
                RegisterFactoryInternal(ElementType.Report.ToString(),
                    new FavoriteRegistrationFactory(ElementType.Report.ToString()),
                    new SimpleRegistrationFactory("Primary", ElementType.Report)
                    {
                        IncludeBehaviors = true,
                        IncludeTemplates = false,
                        ForceDefault = false,
                        ItemCategory = "Report",
                        BehavioursListGetter = () => new[]
                        {
                            new TypeDisplayItem(typeof(Design.Report.DefaultReportBehavior), Design.Report.DefaultReportBehavior.NAME)
                        }
                    },
                    new SimpleRegistrationFactory("Primary", ElementType.Page)
                    {
                        ForceDefault = true,
                        IncludeBehaviors = false,
                        IncludeTemplates = false,
                        ItemCategory = "Page/Dashboard"
                    },
                    new SimpleRegistrationFactory("Report", ElementType.Report),
                    new SimpleRegistrationFactory("Page/Dashboard", ElementType.Page)
                    {
                        ForceDefault = true
                    },
                     new SimpleRegistrationFactory("Diagram Tile", ElementType.DiagramTile)
                     {
                         IncludeBehaviors = false
                     }
                );

                // Only a favorites factory is registered under this name; the filtered categories
                // below supply the rest of the entries.
                RegisterFactoryInternal("DataTypes/Integration",
                    new FavoriteRegistrationFactory("DataTypes/Integration")
                );

                RegisterCategoryInternal(
                    new FilteredActionCategory("DataTypes/Integration", action =>
                    {
                        // This filter checks only the action name, not its category, so any action
                        // with one of these three names is labelled "Primary".
                        if (new[] { "Defined Data Structure", "Database Structure", "Value List" }.Contains(action.Name))
                        {
                            return "Primary";
                        }

                        return null;
                    })
                );

                // This filter and the next one split data-type actions by subcategory: exactly
                // "User Defined Types" here, any other non-blank value below, so an action matches
                // at most one of them.
                RegisterCategoryInternal(
                    new FilteredActionCategory("DataTypes/Integration", action =>
                    {
                        if (action.Category == Constants.ACTION_CATEGORY_DATATYPES_INT && action.SubCategory == "User Defined Types")
                        {
                            return action.SubCategory;
                        }

                        return null;
                    })
                );

                // An action in the data-type category with SubCategory "Mapping" is labelled
                // "Mapping"; a blank subcategory yields null.
                RegisterCategoryInternal(
                    new FilteredActionCategory("DataTypes/Integration", action =>
                    {
                        if (action.Category == Constants.ACTION_CATEGORY_DATATYPES_INT && !string.IsNullOrWhiteSpace(action.SubCategory) && action.SubCategory != "User Defined Types")
                        {
                            return action.SubCategory;
                        }

                        return null;
                    })
                );

                // Text merge has no hand-built factories; each behavior category becomes a factory
                // named by that category, with blank categories grouped under "Default".
                foreach (var group in CreateRegistrationHelper.GetBehaviorsGroupedByCategories(ElementType.TextMerge, (category) => string.IsNullOrWhiteSpace(category) ? "Default" : category))
                {
                    RegisterFactoryInternal(ElementType.TextMerge.ToString(),
                        new SimpleRegistrationFactory(group.Key, ElementType.TextMerge)
                        {
                            BehavioursListGetter = () => group
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Creates, for each element type in order, one factory per behavior category and appends
        /// it to the category named by categoryKey. Example: if Rule has behaviors with categories
        /// "" and "Advanced", the Rule category gains factories "Default" and "Advanced".
        /// </summary>
        private static void RegisterBehaviors(string categoryKey, ElementType[] elementTypes)
        {
            foreach (var elementType in elementTypes)
            {
                // The foreach variable is fresh on each pass, so each factory's
                // BehavioursListGetter keeps its own group rather than the last one.
                foreach (var group in CreateRegistrationHelper.GetBehaviorsGroupedByCategories(elementType, (category) => string.IsNullOrWhiteSpace(category) ? "Default" : category))
                {
                    RegisterFactoryInternal(categoryKey,
                        new SimpleRegistrationFactory(group.Key, elementType)
                        {
                            BehavioursListGetter = () => group
                        }
                    );
                }
            }
        }
        

        /// <summary>
        /// Public hook for adding factories; it builds the built-ins first so an added factory
        /// cannot be overwritten or orphaned by the lazy build.
        /// </summary>
        public static void RegisterFactory(string categoryKey, params INewRegistrationFactory[] factories)
        {
            EnsureCommonFactories();
            RegisterFactoryInternal(categoryKey,  factories);
        }

        /// <summary>
        /// Appends factories to the first SimpleRegistrationCategory with this name, creating and
        /// appending one if none exists yet.
        /// </summary>
        private static void RegisterFactoryInternal(string categoryKey,  params INewRegistrationFactory[] factories)
        {
            // A null or empty array adds nothing and does not create an empty category.
            if (factories == null || factories.Length == 0)
            {
                return;
            }
            log.Info("RegisterFactoryInternal categoryKey: " + categoryKey);
            // Only SimpleRegistrationCategory entries are reused; a FilteredActionCategory with
            // the same name is skipped, so a new simple category is created beside it.
            SimpleRegistrationCategory category = categories.OfType<SimpleRegistrationCategory>().FirstOrDefault(x => x.Name == categoryKey);

            if (category == null)
            {
                category = new SimpleRegistrationCategory(categoryKey);
                categories.Add(category);
            }

            log.Info("RegisterFactoryInternal Adding factories " + String.Join(',', factories.Select(s => s.Name)));
            // Duplicates are kept: registering the same factory twice lists it twice.
            category.Factories.AddRange(factories);
        }

        /// <summary>
        /// Public hook for adding whole categories after the built-ins are in place.
        /// </summary>
        public static void RegisterCategory(INewRegistrationCategory category)
        {
            EnsureCommonFactories();
            RegisterCategoryInternal(category);
        }

        /// <summary>
        /// Appends without checking the name, so several categories can share one key and are
        /// combined by every lookup.
        /// </summary>
        private static void RegisterCategoryInternal(INewRegistrationCategory category)
        {
            categories.Add(category);
        }

        /// <summary>
        /// Returns each category name once in first-registration order; on any error it logs and
        /// returns an empty array.
        /// </summary>
        public static string[] GetCategories(AbstractUserContext userContext)
        {
            EnsureCommonFactories();
            try
            {
                // Distinct collapses names such as "Rule" and "Form" that belong to more than one
                // category object.
                string[] categoryIds = categories.Select(x => x.Name).Distinct().ToArray();
                return categoryIds;
            }
            catch (Exception e)
            {
                log.Error(e, "error getting categories");
                return new string[0];
            }
        }

        /// <summary>
        /// Collects factory names across every category with this key and returns each name once;
        /// errors are logged and give an empty array.
        /// </summary>
        public static string[] GetFactoriesNames(AbstractUserContext userContext, string folderId, string categoryKey)
        {
            EnsureCommonFactories();

            try
            {
                List<string> list = new List<string>();
                // A category can return different factories per user and folder, so the list is
                // asked for on each call rather than cached.
                foreach (var x in categories.Where(x => x.Name == categoryKey))
                {
                    list.AddRange(x.GetRegistrationFactories(userContext, folderId).Select(f => f.Name));
                }

                return list.Distinct().ToArray();
            }
            catch (Exception e)
            {
                log.Info(e, "error getting factories");
                return new string[0];
            }
        }

        /// <summary>
        /// Returns all factories from every category with this key, in category order, for the
        /// given user and folder.
        /// </summary>
        internal static IEnumerable<INewRegistrationFactory> GetFactoriesInternal(AbstractUserContext userContext, string folderId, string categoryKey)
        {
            EnsureCommonFactories();
            try
            {
                // The query is deferred, so GetRegistrationFactories runs only when the caller
                // enumerates the result, inside the caller's own error handling.
                var factories = categories.Where(x => x.Name == categoryKey).SelectMany((category) => category.GetRegistrationFactories(userContext, folderId));
                return factories;
            }
            catch (Exception e)
            {
                log.Info(e, "error getting factories");
                return new INewRegistrationFactory[0];
            }
        }

        /// <summary>
        /// Merges factories by name into one summary each; HasItems is true if any factory of that
        /// name reports items for the folder. Example: two "Primary" factories, one with items,
        /// give one "Primary" entry with HasItems true.
        /// </summary>
        public static NewRegistrationFactory[] GetFactories(AbstractUserContext userContext, string folderId, string categoryKey)
        {
            EnsureCommonFactories();
            return GetFactoriesInternal(userContext, folderId, categoryKey)
                .GroupBy(item => item.Name)
                .Select(group => new NewRegistrationFactory(group.Key, categoryKey) { HasItems = group.Any(item => item.HasItems(folderId)) })
                .ToArray();
        }

        /// <summary>
        /// Gathers the items of every factory named factoryKey in the category, so same-named
        /// factories show as one combined list; errors are logged and give an empty array.
        /// </summary>
        internal static NewRegistrationItem[] GetRegistrationItems(AbstractUserContext userContext, string folderId, string categoryKey, string factoryKey)
        {
            EnsureCommonFactories();
            try
            {
                List<NewRegistrationItem> retVal = new List<NewRegistrationItem>();
                foreach (var factory in GetFactoriesInternal(userContext, folderId, categoryKey).Where(x => x.Name == factoryKey))
                {
                    retVal.AddRange(factory.GetRegistrationItems(userContext, folderId));
                }
                return retVal.ToArray();
            }
            catch (Exception e)
            {
                log.Error(e, "error getting registered items");
                return new NewRegistrationItem[0];
            }
        }

        /// <summary>
        /// Asks each matching factory in registration order to create the element and returns the
        /// first non-null result; null is returned when no factory produces one.
        /// </summary>
        public static NewRegistrationResult CreateNewRegistration(AbstractUserContext userContext, string folderId,
            string categoryKey, string factoryKey, string itemId, string providedName)
        {
            EnsureCommonFactories();

            try
            {
                // A factory that returns null is passed over, so a later factory with the same
                // name can still handle the item.
                foreach (var x in categories.Where(x => x.Name == categoryKey))
                {
                    foreach (var factory in x.GetRegistrationFactories(userContext, folderId).Where(x =>
                        x.Name == factoryKey))
                    {
                        NewRegistrationResult result = factory.CreateRegistration(userContext, folderId, itemId, providedName);
                        if (result != null)
                        {
                            // Only a result whose RegistrationType is exactly "Page" sends the
                            // page-created notification, before the result is returned.
                            if (result.RegistrationType == "Page")
                            {
                                SendPageCreatedNotification(userContext, providedName, folderId, result.RegistrationId);
                            }
                            return result;
                        }
                    }
                }
            }
            catch (Exception exc1)
            {
                // Any failure, including one in the notification step, is wrapped with the
                // provided name and original message into a BusinessRuleException rather than
                // logged and swallowed.
                throw new BusinessRuleException("Could not create registration " + providedName + ". " + exc1.Message, exc1);
            }
            return null;
        }

        /// <summary>
        /// Queues a "Page Created" notification for the new element; if no notification type of
        /// that name exists, nothing is sent.
        /// </summary>
        public static void SendPageCreatedNotification(AbstractUserContext userContext, string providedName, string folderId, string elementRegistrationID)
        {
            // The type lookup uses a system context, while the folder lookups and queuing below
            // use the caller's context.
            NotificationType notificationTypeInfo = NotificationService.Instance.GetNotificationTypeByName(new SystemUserContext(), "Page Created");
            if (notificationTypeInfo != null)
            {
                NotificationMessage message = new NotificationMessage();
                // For a page named "Sales" the subject becomes "'Sales' Page Created".
                message.Subject = string.Format("'{0}' {1}", providedName, "Page Created");

                System.Text.StringBuilder sbMessage = new System.Text.StringBuilder();
                sbMessage.AppendLine("<html><body>");
                sbMessage.Append("<p><span style=\"font-weight:bold\">Created by: </span><span>");
                sbMessage.Append(userContext.GetAccount().EmailAddress);
                sbMessage.Append("</span></p>");
                sbMessage.Append("</body></html>");
                message.Text = sbMessage.ToString();

                message.FolderId = folderId;
                // GetByID is dereferenced directly, so the folder must exist for the caller's
                // context.
                message.FolderPath = FolderService.Instance.GetByID(userContext, folderId).FullPath;
                message.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, folderId);
                NotificationService.Instance.QueueNotification(userContext, notificationTypeInfo.NotificationTypeID, elementRegistrationID, folderId, message);
            }
        }

        /// <summary>
        /// Saves the template as a personal favorite of the new-registration template kind under
        /// the given name.
        /// </summary>
        public static void AddFavorite(string templateId, string favoriteName)
        {
            FavoritesManager.SaveAsPersonalFavorite(FavoriteReferenceType.NewRegistrationTemplate,
                templateId, favoriteName, null);
        }

        /// <summary>
        /// Removes the favorite entry of the same template kind for this template id.
        /// </summary>
        public static void RemoveFavorite(string templateId)
        {
            FavoritesManager.RemoveAsFavorite(FavoriteReferenceType.NewRegistrationTemplate,
                templateId, null);
        }
    }

    /// <summary>
    /// Serialisable summary of one factory name within a category, as returned by GetFactories.
    /// </summary>
    [DataContract]
    public class NewRegistrationFactory
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public bool HasItems { get; set; }
        [DataMember]
        public int Order { get; set; }

        /// <summary>
        /// Leaves Name null, HasItems false and Order 0 for a serializer to fill in.
        /// </summary>
        public NewRegistrationFactory(){}

        public NewRegistrationFactory(string name, string categoryKey)
        {
            Name = name;
            // Order comes from the gallery constants keyed by factory name and category, so the
            // same factory name can sort differently in different categories.
            Order = GalleryConstants.GetFactoryOrder(name, categoryKey);
        }
    }
}
