/*
 * Builds tree node models for data definitions in two forms. One carries its own definition tree
 * model built from a session, path and description type; the leaf form uses a dummy tree model.
 * The shared base takes a data description, derives a short type name and a label from it, and
 * holds the link flags that the linking UI sets and reads. GetDataName reduces a full type name to
 * its last segment and marks lists.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using ZalvoVia.Mvc.Host.Tree;
using ZalvoVia.Mvc.Host.Models.Tree;
using System;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Models.PropertyGrid
{
    public sealed class DataDefinitionNodeModel : DataDefinitionNodeModelBase<DataDefinitionTreeModel>
    {
        /// <summary>
        /// The same data path goes into the child tree model and into the base, so the node and its
        /// subtree refer to one location.
        /// </summary>
        public DataDefinitionNodeModel(DataDescription data, string sessionId, string dataPath, DataDescriptionType descriptionType)
            : base(new DataDefinitionTreeModel(sessionId, dataPath, descriptionType), data, dataPath)
        {
        }

        /// <summary>
        /// Traces "System.String, mscorlib" → "System.String" → "String", and a list gives
        /// "String[]". Null data or a null type gives an empty string.
        /// </summary>
        internal static string GetDataName(DataDescription data)
        {
            if (null == data)
            {
                return string.Empty;
            }

            string name = (null == data.Type ? string.Empty : data.Type.Name) ?? string.Empty;
            // Cutting at the comma first removes the assembly part, so the later last-dot search
            // only sees dots inside the type name.
            if (name.Contains(','))
            {
                name = name.Substring(0, name.IndexOf(','));
            }

            if (name.Contains('.'))
            {
                name = name.Substring(name.LastIndexOf('.') + 1);
            }

            if (data.IsList)
            {
                name += "[]";
            }

            return name;
        }
    }

    public sealed class DataDefinitionLeafNodeModel : DataDefinitionNodeModelBase<DummyTreeModel>
    {
        public DataDefinitionLeafNodeModel(DataDescription data, string dataPath) : base(new DummyTreeModel(), data, dataPath)
        {
        }
    }

    public abstract class DataDefinitionNodeModelBase<TModel> : HtmlNodeModelBase<TModel>, IHtmlLinkableNode
        where TModel : IHtmlTreeModel
    {
        private bool isLinked;
        private bool isTarget;
        private bool isTemporaryLinked;
        private bool hasLinkedChildren;

        /// <summary>
        /// Data is required. DataName is wrapped in braces, for example "{String[]}", unless it is
        /// blank. The label prefers the display name and falls back to the plain name.
        /// </summary>
        public DataDefinitionNodeModelBase(TModel model, DataDescription data, string dataPath)
            : base(model)
        {
            if (null == data)
            {
                throw new ArgumentNullException("data");
            }

            this.Data = data;
            this.DataPath = dataPath;
            this.DataName = DataDefinitionNodeModel.GetDataName(this.Data);

            if (!string.IsNullOrWhiteSpace(this.DataName))
            {
                this.DataName = string.Format("{{{0}}}", this.DataName);
            }

            this.Label = string.IsNullOrWhiteSpace(this.Data.DisplayName) ? this.Data.Name : this.Data.DisplayName;
        }

        public DataDescription Data { get; private set; }

        public string DataName { get; private set; }

        /// <summary>
        /// Recomputed on each read and wrapped in parentheses, for example "(String)", unlike the
        /// brace-wrapped DataName.
        /// </summary>
        public string Information
        {
            get { return string.Format("({0})", DataDefinitionNodeModel.GetDataName(this.Data)); }
        }

        public bool IsLinked
        {
            // A temporary link makes the node read as linked without touching the stored isLinked,
            // so clearing it brings back the stored value.
            get { return this.isTemporaryLinked ? true : this.isLinked; }
            set
            {
                if (this.isLinked == value)
                {
                    return;
                }

                this.isLinked = value;
            }
        }

        public bool IsTarget
        {
            get { return this.isTarget; }
            set
            {
                if (this.isTarget == value)
                {
                    return;
                }

                this.isTarget = value;
            }
        }

        /// <summary>
        /// Write-only; its effect is seen only through IsLinked.
        /// </summary>
        public bool IsTemporaryLinked
        {
            set
            {
                if (this.isTemporaryLinked == value)
                {
                    return;
                }

                this.isTemporaryLinked = value;
            }
        }

        public bool HasLinkedChildren
        {
            get { return this.hasLinkedChildren; }
            set
            {
                if (this.hasLinkedChildren == value)
                {
                    return;
                }

                this.hasLinkedChildren = value;
            }
        }

        /// <summary>
        /// Always one template, "LinkTarget".
        /// </summary>
        public string[] TemplateChildren
        {
            get { return new[] { "LinkTarget" }; }
        }

        public string DataPath { get; private set; }
    }
}
