namespace TorveNor.Design.Hints
{
    public static class DefaultHintFactory
    {
        /// <summary>
        /// Only the flow, report designer and report view factories are set here; the other
        /// factories stay null until something assigns them.
        /// </summary>
        static DefaultHintFactory()
        {
            DefaultFlowHintFactory = new TorveNor.Design.Hints.Flow.DefaultFlowHintFactory();
            DefaultReportDesignerHintFactory = new TorveNor.Design.Hints.Report.DefaultReportDesignerHintFactory();
            DefaultReportViewHintFactory = new TorveNor.Design.Hints.ReportView.DefaultReportViewHintFactory();
        }

        private static IHintFactory defaultFormHintFactory;
        /// <summary>
        /// The default hint factory that is used on form elements in the form editor
        /// </summary>
        public static IHintFactory DefaultFormHintFactory
        {
            get { return DefaultHintFactory.defaultFormHintFactory; }
            set { DefaultHintFactory.defaultFormHintFactory = value; }
        }

        private static IHintFactory defaultPageHintFactory;
        /// <summary>
        /// The default hint factory that is used on content elements in the page editor
        /// </summary>
        public static IHintFactory DefaultPageHintFactory
        {
            get { return DefaultHintFactory.defaultPageHintFactory; }
            set { DefaultHintFactory.defaultPageHintFactory = value; }
        }

        private static IHintFactory defaultPortalHintFactory;
        /// <summary>
        /// The default hint factory that is used on gots and web elements in the portal editor
        /// </summary>
        public static IHintFactory DefaultPortalHintFactory
        {
            get { return DefaultHintFactory.defaultPortalHintFactory; }
            set { DefaultHintFactory.defaultPortalHintFactory = value; }
        }

        private static IHintFactory defaultFlowHintFactory;
        /// <summary>
        /// The default hint factory that is used on flow steps in the flow editor
        /// </summary>
        public static IHintFactory DefaultFlowHintFactory
        {
            get { return defaultFlowHintFactory; }
            set { defaultFlowHintFactory = value; }
        }

        private static IHintFactory defaultReportViewHintFactory;
        /// <summary>
        /// The default hint factory that is used on flow steps in the report view
        /// </summary>
        public static IHintFactory DefaultReportViewHintFactory
        {
            get { return defaultReportViewHintFactory; }
            set { defaultReportViewHintFactory = value; }
        }

        private static IHintFactory defaultRuleHintFactory;
        /// <summary>
        /// The default hint factory that is used on flow steps in the rule editor
        /// </summary>
        public static IHintFactory DefaultRuleHintFactory
        {
            get { return defaultRuleHintFactory; }
            set { defaultRuleHintFactory = value; }
        }

        private static IHintFactory defaultTruthTableHintFactory;
        /// <summary>
        /// The default hint factory that is used on flow steps in the Truth Table editor
        /// </summary>
        public static IHintFactory DefaultTruthTableHintFactory
        {
            get { return defaultTruthTableHintFactory; }
            set { defaultTruthTableHintFactory = value; }
        }

        private static IHintFactory defaultReportDesignerHintFactory;
        /// <summary>
        /// The default hint factory that is used on flow steps in the report designer
        /// </summary>
        public static IHintFactory DefaultReportDesignerHintFactory
        {
            get { return defaultReportDesignerHintFactory; }
            set { defaultReportDesignerHintFactory = value; }
        }

        private static IHintFactory defaultDesignerPageHintFactory;
        /// <summary>
        /// The default hint factory that is used on flow steps in the Designer page
        /// </summary>
        public static IHintFactory DefaultDesignerPageHintFactory
        {
            get { return defaultDesignerPageHintFactory; }
            set { defaultDesignerPageHintFactory = value; }
        }
    }
}
