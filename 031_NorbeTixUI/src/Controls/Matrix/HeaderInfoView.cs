/*
 * Templated control that shows a HeaderInfo taken as its DataContext. When the template applies it
 * picks one of three title parts from the header's child count. On hover it shows that title's
 * remove button and switches between the MouseOver and Normal visual states.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Matrix
{
    public class HeaderInfoView : ContentControl
    {
        public HeaderInfoView()
            : base()
        {
        }

        bool isMouseOver = false;

        /// <summary>
        /// The chosen title part, the only one whose remove button follows hover. It stays null if
        /// the template lacks that part.
        /// </summary>
        HeaderTitle headerTitle = null;
        HeaderTitle childHeaderTitle = null;
        HeaderTitle leafHeaderTitle = null;
        HeaderTitle topHeaderTitle = null;

        

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

			childHeaderTitle = GetTemplateChild("childTitle") as HeaderTitle;
            leafHeaderTitle = GetTemplateChild("leafTitle") as HeaderTitle;
            topHeaderTitle = GetTemplateChild("topTitle") as HeaderTitle;

            UpdateHeaderTitleControl();
        }

        public HeaderInfoView(HeaderInfo header)
            : this()
        {
            this.DataContext = header;
        }

        /// <summary>
        /// Needs DataContext to be a HeaderInfo. More than one child selects childTitle, exactly
        /// one selects leafTitle, and none selects topTitle.
        /// </summary>
        private void UpdateHeaderTitleControl()
        {
            var header = DataContext as HeaderInfo;
            if (header.HasChildren)
            {
                this.headerTitle = header.IsCollapsable ? this.childHeaderTitle : this.leafHeaderTitle;
            }
            else
            {
                this.headerTitle = topHeaderTitle;
            }
        }


        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            this.isMouseOver = true;
            this.UpdateVisualState();
        }

       protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            this.isMouseOver = false;
            this.UpdateVisualState();
        }

        private void UpdateVisualState()
        {
            // The remove button is toggled only when a title was chosen; the visual state change
            // happens either way.
            if (this.headerTitle != null)
                this.headerTitle.ToggleRemoveButtonVisibility(this.isMouseOver);

            string stateName = isMouseOver ? "MouseOver" : "Normal";
            VisualStateManager.GoToState(this, stateName, true);
        }

    }
}
