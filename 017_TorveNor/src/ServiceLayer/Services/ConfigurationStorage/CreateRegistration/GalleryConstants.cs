/*
 * Holds the category names and sort orders used to arrange the flow, form and rule create
 * galleries, plus the keys and orders of the top-level create actions. GetFactoryOrder ranks a
 * category: it gives Primary, Secondary and Favorites fixed places first, then looks the name up
 * in the order table that GetOrderDictionary picks for the gallery type. RegisterCustomCategory
 * writes into those same static tables, so a registered category changes every later
 * GetFactoryOrder result process-wide. The three gallery tables are concurrent dictionaries, so
 * registration and lookup may run on different threads.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage.CreateRegistration
{
    public class GalleryConstants
    {
        /// <summary>
        /// GetFactoryOrder handles these three names before it looks at the gallery type, so they
        /// rank -20, -10 and 0 in every gallery.
        /// </summary>
        public const string PRIMARY_CATEGORY = "Primary";
        public const string SECONDARY_CATEGORY = "Secondary";
        public const string FAVORITES_CATEGORY = "Favorites";
        public const string STATEMENT_RULE_CATEGORY = "Statement Rule";
        public const string TRUTH_TABLE_CATEGORY = "Truth Table";
        public const string MATRIX_RULE_CATEGORY = "Matrix Rule";
        public const string RULE_CHAIN_CATEGORY = "Rule Chain";
        public const string EXPRESSION_RULE_CATEGORY = "Expression";
        public const string SEQUENTIAL_RULE_CATEGORY = "Sequential Rule";
        public const string RULE_EXTENSION_CATEGORY = "Rule Extension";
        public const string DEGAULT_FLOW_CATEGORY = "Default";
        public const string SIMPLE_FLOW_CATEGORY = "Simple";
        public const string REPOSITORY_ACTIONS_CATEGORY = "Repository Actions";
        public const string ADVANCED_FLOW_CATEGORY = "Advanced";
        public const string CONVERTERS_FLOW_CATEGORY = "Converters";
        public const string FORMS_FLOW_CATEGORY = "For Forms";
        public const string REPORTS_FLOW_CATEGORY = "For Reports/Pages";
        public const string CASE_STATE_FLOWS_CATEGORY = "Case/State Flows";
        public const string BPMN_FLOW_CATEGORY = "BPMN";
        public const string ANNOTATION_CATEGORY = "Annotation";
        public const string NORMAL_FORM_CATEGORY = "Normal Form";
        public const string FORM_BACKGROUND_CATEGORY = "Form Background";
        public const string END_FORM_CATEGORY = "End Form";
        public const string USER_CONTROL_CATEGORY = "User Control";
        public const string DATA_REPEATER_CATEGORY = "Data Repeater";
        public const string DATA_FORM_CATEGORY = "Data Form";
        public const string EXTERNAL_FORM_REFERENCE_CATEGORY = "External Form Reference";
        public const string JAVASCRIPT_CONTROL_CATEGORY = "Javascript Control";
        public const string COMPOSITE_FORM_CATEGORY = "Simple Form";
        public const string PAGE_DASHBOARD_CATEGORY = "Page/Dashboard";
        public const string REPORT_REPORT_CATEGORY = "Report";

        /// <summary>
        /// Flow, Rule and Form are the only keys GetOrderDictionary maps to an order table; every
        /// key here except CREATE_OTHER_CATEGORY also has an entry in createActionsOrder.
        /// </summary>
        internal const string CREATE_FLOW_KEY = "Flow";
        internal const string CREATE_RULE_KEY = "Rule";
        internal const string CREATE_FORM_KEY = "Form";
        internal const string CREATE_REPORT_KEY = "Report";
        internal const string CREATE_DESIGN_PATTERN_KEY = "DesignPattern";
        internal const string CREATE_DATATYPES_INTEGRATION_KEY = "DataTypes/Integration";
        internal const string CREATE_OTHER_CATEGORY = "Create Other";

        internal const string PAGE_DESCRIPTION = "Create data rich visualizations that your users can analyze data and action on.";
        internal const string CREATE_EXTERNAL_FORM_REFERENCE_DESCRIPTION = "Create a reference to forms external to Contoso that you can use in your flows.";
        internal const string ADD_DATA_CONTROL_DESCRIPTION = "Create a reference to a javascript to embed in your Contoso forms.";
        internal const string ADD_PAGE_CONTROL_DESCRIPTION = "Create a reference to a javascript to embed in your Contoso pages.";
        internal const string ADD_SCRIPT_DESCRIPTION = "Allows you to add in a Javascript.";
        internal const string ADD_STYLE_DESCRIPTION = "Allows you to add CSS into your environment for your Javascript controls.";

        /// <summary>
        /// Flow category orders run from 10 to 90 in steps of 10, so a custom category registered
        /// at 25 sorts between Simple and Repository Actions.
        /// </summary>
        public static readonly ConcurrentDictionary<string, int> FlowCategoryOrders = new ConcurrentDictionary<string, int>(
        new Dictionary<string, int>
        {
            {DEGAULT_FLOW_CATEGORY, 10},
            {SIMPLE_FLOW_CATEGORY, 20},
            {REPOSITORY_ACTIONS_CATEGORY, 30},
            {ADVANCED_FLOW_CATEGORY, 40},
            {CONVERTERS_FLOW_CATEGORY, 50},
            {FORMS_FLOW_CATEGORY, 60},
            {REPORTS_FLOW_CATEGORY, 70},
            {CASE_STATE_FLOWS_CATEGORY, 80},
            {BPMN_FLOW_CATEGORY, 90},
        });
        
        /// <summary>
        /// COMPOSITE_FORM_CATEGORY holds "Simple Form" and sits at 15, between Normal Form (10) and
        /// Page/Dashboard (20).
        /// </summary>
        public static readonly ConcurrentDictionary<string, int> FormCategoryOrders = new ConcurrentDictionary<string, int>(
        new Dictionary<string, int>
        {
            {NORMAL_FORM_CATEGORY, 10},
            {COMPOSITE_FORM_CATEGORY, 15},
            {PAGE_DASHBOARD_CATEGORY, 20},
            {FORM_BACKGROUND_CATEGORY, 30},
            {END_FORM_CATEGORY, 40},
            {USER_CONTROL_CATEGORY, 50},
            {DATA_REPEATER_CATEGORY, 60},
            {DATA_FORM_CATEGORY, 70},
            {EXTERNAL_FORM_REFERENCE_CATEGORY, 80},
            {JAVASCRIPT_CONTROL_CATEGORY, 90},
        });
        
        /// <summary>
        /// Rule category orders, 10 through 70; a name missing from this table ranks int.MaxValue
        /// in the Rule gallery.
        /// </summary>
        public static readonly ConcurrentDictionary<string, int> RuleCategoryOrders = new ConcurrentDictionary<string, int>(
        new Dictionary<string, int>
        {
            {STATEMENT_RULE_CATEGORY, 10},
            {TRUTH_TABLE_CATEGORY, 20},
            {MATRIX_RULE_CATEGORY, 30},
            {RULE_CHAIN_CATEGORY, 40},
            {EXPRESSION_RULE_CATEGORY, 50},
            {SEQUENTIAL_RULE_CATEGORY, 60},
            {RULE_EXTENSION_CATEGORY, 70},
        });

        /// <summary>
        /// A plain Dictionary is enough here because no method writes to it after static
        /// initialization; lower numbers come first, Flow at 0 and DesignPattern at 6.
        /// </summary>
        private static Dictionary<string, int> createActionsOrder = new Dictionary<string, int>
        {
            {CREATE_FLOW_KEY, 0 },
            {CREATE_RULE_KEY, 1},
            {CREATE_FORM_KEY, 3 },
            {CREATE_REPORT_KEY, 4},
            {CREATE_DATATYPES_INTEGRATION_KEY, 5 },
            {CREATE_DESIGN_PATTERN_KEY, 6},
        };

        /// <summary>
        /// Throws LoggedException for a gallery type other than Flow, Form or Rule, so nothing is
        /// stored for an unknown type.
        /// </summary>
        public static void RegisterCustomCategory(string galleryType, string categoryName, int categoryOrder)
        {
            ConcurrentDictionary<string, int> dictionary = GetOrderDictionary(galleryType);
            if (dictionary == null)
                throw new LoggedException($"Unknown gallery type: {galleryType}");
            // AddOrUpdate inserts a new name or overwrites an existing one, built-in names
            // included, so the last call wins; registering "Simple" at 5 for "Flow" moves it ahead
            // of Default (10).
            dictionary.AddOrUpdate(categoryName, categoryOrder, (string cat, int oldValue) =>
            {
                return categoryOrder;
            });
        }
        
        /// <summary>
        /// Example: ("Truth Table", "Rule") gives 20, ("Truth Table", "Form") gives int.MaxValue,
        /// ("Primary", anything) gives -20, and any name under "Report" gives 0.
        /// </summary>
        public static int GetFactoryOrder(string name, string galleryType)
        {
            switch(name)
            {
                case PRIMARY_CATEGORY:
                    return -20;
                case SECONDARY_CATEGORY:
                    return -10;
                case FAVORITES_CATEGORY:
                    return 0;
            }

            ConcurrentDictionary<string, int> dictionary = GetOrderDictionary(galleryType);
            // An unknown gallery type ranks every non-fixed category 0, which ties with Favorites.
            if (dictionary == null)
                return 0;
            
            int res;
            const int defaultValue = int.MaxValue;
            
            // A category absent from the table ranks int.MaxValue, so it sorts after every known
            // and registered category.
            if (!dictionary.TryGetValue(name, out res))
                return defaultValue;
            return res;
        }

        /// <summary>
        /// A null or unlisted gallery type, including Report, DesignPattern and
        /// DataTypes/Integration, falls through to null.
        /// </summary>
        private static ConcurrentDictionary<string, int> GetOrderDictionary(string galleryType)
        {
            switch (galleryType)
            {
                case CREATE_FLOW_KEY:
                    return FlowCategoryOrders;
                case CREATE_FORM_KEY:
                    return FormCategoryOrders;
                case CREATE_RULE_KEY:
                    return RuleCategoryOrders;
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// An unknown action key ranks int.MaxValue and sorts last; a null key makes ContainsKey
        /// throw ArgumentNullException.
        /// </summary>
        internal static int GetCreateActionOrder(string actionKey)
        {
            if (!createActionsOrder.ContainsKey(actionKey))
                return int.MaxValue;
            return createActionsOrder[actionKey];
        }
    }
}
