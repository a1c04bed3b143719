using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// MergeEditor
    /// A specialized rich text editor control and a merge tree which can be dragged over the rich text to insert merge fields into the text content.
    /// </summary>
    public class MergeEditor : BaseDataControl
    {
        /// <summary>
        /// Created lazily because the control layout element is only needed on first use.
        /// </summary>
        CommonMergeEditor mergeEditor = null;

        public MergeEditor(BasePage page, string componentId) : base(page, componentId)
        {
        }

        /// <summary>
        /// One CommonMergeEditor is reused for the life of this control, so a rebuilt layout is not
        /// picked up.
        /// </summary>
        public CommonMergeEditor CommonMergeEditor
        {
            get
            {
                if (mergeEditor == null)
                    mergeEditor = new CommonMergeEditor(this, ControlLayoutElement);
                return mergeEditor;
            }
        }

        /// <summary>
        /// MergeEditor.MergeTree
        /// MergeTree in the editor.
        /// </summary>
        public MergeTree MergeTree => CommonMergeEditor.MergeTree;

        /// <summary>
        /// MergeEditor.Text
        /// Text field of the control.
        /// </summary>
        public string Text { get => CommonMergeEditor.RichTextControl.GetValue(); set => CommonMergeEditor.RichTextControl.SetValue(value); }

        /// <summary>
        /// MergeEditor.Focus
        /// Focuses on the control.
        /// </summary>
        public void Focus()
        {
            CommonMergeEditor.Focus();
        }

        /// <summary>
        /// MergeEditor.ResizeMergeTree
        /// Resizes the height of the merge tree according 
        /// to the given parameter.
        /// </summary>
        /// <param name="offset">Height by which the merge tree should be increased or decreased.</param>
        public void ResizeMergeTree(int offset)
        {
            CommonMergeEditor.ResizeMergeTree(offset);
        }

        /// <summary>
        /// MergeEditor.AssertUntilTextMatch
        /// Asserts until text of the editor matches the expected text.
        /// </summary>
        /// <param name="expectedValue">Expected text.</param>
        /// <param name="errorMessage">Assertion error message.</param>
        /// <param name="wait">Wait time.</param>
        public void AssertUntilTextMatch(string expectedValue, string errorMessage, TimeSpan? wait = null)
        {
            CommonMergeEditor.AssertUntilTextMatch(expectedValue, errorMessage, wait);
        }

    }
}
