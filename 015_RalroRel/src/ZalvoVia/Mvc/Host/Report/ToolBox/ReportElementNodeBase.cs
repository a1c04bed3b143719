/*
 * Base class for toolbox nodes that carry a typed data value, a label and a description. Each
 * instance gets its own empty DummyTreeModel as its model, so it has no children.
 */
using ZalvoVia.Mvc.Host.Tree;

namespace ZalvoVia.Mvc.Host.Report.ToolBox
{
    public abstract class ReportElementNodeBase<TData> : HtmlNodeModelBase<DummyTreeModel>
    {
        private readonly TData nodeData;
        private readonly string description;

        /// <summary>
        /// This chains to the parameterless constructor first, so the base class receives a fresh
        /// model before the data, label and description are stored.
        /// </summary>
        protected ReportElementNodeBase(TData nodeData, string label, string description) : this()
        {
            this.nodeData = nodeData;
            this.Label = label;
            this.description = description;
        }

        protected ReportElementNodeBase() : base(new DummyTreeModel())
        {

        }

        public TData NodeData
        {
            get { return nodeData; }
        }

        public string Description
        {
            get { return description; }
        }
    }
}
