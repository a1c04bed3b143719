using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Forms.SilverVerticalStackFormComponentDesigner;
using Welnotec.Designers.Forms.Containers;
using Welnotec.Designers.Forms.Containers.Internals;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// Precomputes one StackCellInfo per stack child so a view can render every cell of a vertical
    /// stack.
    /// </summary>
    public class VerticalStackPanelModel
    {
        SilverFormComponentPosition position;

        SilverVerticalStack SilverVerticalStack { get; set; }
        public double ContainerWidth { get; set; }
        public double ContainerHeight { get; set; }

        /// <summary>
        /// Public and filled in order of the stack's children. The index equals both RowIndex and
        /// ColIndex.
        /// </summary>
        public List<StackCellInfo> stackCellInfos = new List<StackCellInfo>();

        /// <summary>
        /// For some misterious reason, VerticalStackPanel refused to show all of its content when we used HtmlNeighborhood directly in AnyHTML.cshtml view for each stack cell.
        /// To overcome this problem, we introduce this class and moved PreHtmlHelper.GetTables(stackChild, verticalStackModel.stackCellInfo[index]) logic into here.
        /// So now we can display whole contents of a VerticalStackPanel successfully by executing PreHtmlHelper.GetTables(stackChild, verticalStackModel.stackCellInfo[index]) for each cell.
        /// Another advantage is that, since HtmlNeighborhood returns MvcString, we don't need to do verticalStackModel.stackCellInfo[index].Child.ToString(). 
        /// That's why we made stackCellInfos public and coded `verticalStackModel.stackCellInfo[index].Child`.
        /// </summary>
        /// <param name="silverVerticalStack"></param>
        /// <param name="position"></param>
        public VerticalStackPanelModel(SilverVerticalStack silverVerticalStack, SilverFormComponentPosition position)
        {
            this.position = position;
            // With a null stack the list stays empty and both sizes stay zero.
            if (silverVerticalStack != null)
            {
                // The border is subtracted once for each side. Example: width 300 with border 2
                // gives 296.
                this.ContainerWidth = silverVerticalStack.RequestedWidth - silverVerticalStack.BorderWidth * 2;
                this.ContainerHeight = silverVerticalStack.RequestedHeight - silverVerticalStack.BorderWidth * 2;
                this.SilverVerticalStack = silverVerticalStack;
                this.Initialize(new ContainerSize() { Height = this.ContainerHeight, Width = this.ContainerWidth });
            }
        }

        private void Initialize(ContainerSize finalSize)
        {

            var layoutElements = SilverVerticalStack.Children.Select(c => c.GetVerticalCalcElement(LayoutElementType.Column)).ToList();

            // Never read. Heights below come from the children's computed layout sizes.
            var stackAvailableSize = finalSize.Height;
            for (int i = 0; i < layoutElements.Count; i++)
            {
                Margin margin = new Margin();
                margin.Left = SilverVerticalStack.OuterMargin;
                margin.Right = SilverVerticalStack.OuterMargin;
                // Outer margin at the ends, half the inner margin between children, so each gap
                // totals one InnerMargin. Example: inner 10 gives 5 below one child and 5 above
                // the next. With one child both its margins are outer.
                margin.Top = i == 0 ? SilverVerticalStack.OuterMargin : SilverVerticalStack.InnerMargin / 2;
                margin.Bottom = i == layoutElements.Count - 1 ? SilverVerticalStack.OuterMargin : SilverVerticalStack.InnerMargin / 2;

                // Only the horizontal flags of the parent position pass through. Vertical
                // placement is recomputed per child from whether it is first or last.
                SilverFormComponentPosition layoutPosition = (this.position & (SilverFormComponentPosition.Left | SilverFormComponentPosition.Center | SilverFormComponentPosition.Right));
                SilverFormComponentPosition additionalPosition = position.GetVerticalChildPosition(i == 0, i == layoutElements.Count - 1);

                SilverFormComponentPosition childPosition = layoutPosition | additionalPosition;
                this.stackCellInfos.Add(new StackCellInfo()
                {
                    HasChild = true,
                    Child = layoutElements[i].StackChild,
                    ColIndex = i,
                    Width = finalSize.Width,
                    Height = layoutElements[i].FinalSize + margin.Top + margin.Bottom,
                    DesireSize = layoutElements[i].DesiredSize + margin.Top + margin.Bottom,
                    RowIndex = i,
                    margin = margin,
                    Position = childPosition,
                    MaxHeight = layoutElements[i].MaxSize,
                    MinHeight = layoutElements[i].MinSize
                });
            }

            // If the stacked cells are taller than the container, a vertical scrollbar is
            // expected, and each cell is narrowed by 17 pixels to leave room for it.
            if (this.stackCellInfos.Sum(c => c.Height) > finalSize.Height)
            {
                foreach (var cell in this.stackCellInfos)
                {
                    cell.Width -= 17; //scrolly bar
                }
            }
        }
    }
}
