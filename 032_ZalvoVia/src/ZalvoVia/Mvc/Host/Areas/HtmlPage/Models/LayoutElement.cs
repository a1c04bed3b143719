/*
 * Shares a total length among the children of a stack. Each LayoutElement carries a desired,
 * minimum, maximum and final size, plus a type: Fixed accepts no change, Grow accepts only growth,
 * and Resize accepts both. DoSizeCalc works on clones. It starts every final size at the desired
 * size, then spreads the leftover space (total minus the sum of desired sizes) over the eligible
 * elements in proportion to their desired sizes. It clamps each element to its limits and spreads
 * the clamped excess again, until none is left or no element can take it.
 */
using System;
using System.Collections.Generic;
using Welnotec.Designers.Forms.Containers.Internals;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public sealed class LayoutElement
    {
        public LayoutElement(object tag, string id, LayoutElementType type, double desiredSize, double minSize,
                double maxSize, int index = 0)
        {
            this.Id = id;
            this.Tag = tag;
            this.Type = type;
            this.DesiredSize = desiredSize;
            // The limits are widened to include the desired size. For example, desired 50 with min
            // 80 gives MinSize 50. A NaN limit stays NaN, which means unbounded.
            this.MinSize = Math.Min(this.DesiredSize, minSize);
            this.MaxSize = Math.Max(this.DesiredSize, maxSize);
            this.Index = index;
            // NaN marks a final size that layout has not set yet.
            this.FinalSize = double.NaN;
        }

        public object Tag { get; }

        public LayoutElementType Type { get; }

        public Welnotec.Designers.Forms.Containers.SilverStackChildInfo StackChild;

        public double DesiredSize { get; set; }

        public double MaxSize { get; }

        public double MinSize { get; set; }

        public double FinalSize { get; set; }

        public int Index { get; set; }

        public string Id { get; set; }

        public LayoutElement Clone()
        {
            // The clone receives limits that are already widened, and the same StackChild.
            var newElement = new LayoutElement(this.Tag, this.Id, this.Type, this.DesiredSize, this.MinSize, this.MaxSize, this.Index);
            newElement.StackChild = this.StackChild;
            return newElement;
        }

        public bool IsFull => this.IsFullMin || this.IsFullMax;

        /// <summary>
        /// Exact equality works because ClearOverFlow assigns the limit itself. A NaN limit never
        /// counts as full.
        /// </summary>
        public bool IsFullMax => !double.IsNaN(this.MaxSize) && this.FinalSize == this.MaxSize;

        public bool IsFullMin => !double.IsNaN(this.MinSize) && this.FinalSize == this.MinSize;

        /// <summary>
        /// Clamps FinalSize into [MinSize, MaxSize] and returns the signed excess: positive when it
        /// was above max, negative when it was below min. For example, final 120 with max 100
        /// becomes 100 and returns 20. Fixed elements are neither clamped nor counted.
        /// </summary>
        public double ClearOverFlow()
        {
            if (this.Type == LayoutElementType.Fixed) return 0;
            var overFlow = 0.0;
            if (!double.IsNaN(this.MaxSize))
                if (this.FinalSize > this.MaxSize)
                {
                    overFlow += this.FinalSize - this.MaxSize;
                    this.FinalSize = this.MaxSize;
                }

            if (!double.IsNaN(this.MinSize))
                if (this.FinalSize < this.MinSize)
                {
                    overFlow += this.FinalSize - this.MinSize;
                    this.FinalSize = this.MinSize;
                }

            return overFlow;
        }

        /// <summary>
        /// Grow elements take only positive changes; any other type throws.
        /// </summary>
        public bool IsResizeable(double deltaSize)
        {
            // Fixed refuses every change and Resize accepts either sign. Only a type outside these
            // three throws.
            switch (this.Type)
            {
                case LayoutElementType.Fixed:
                    return false;
                case LayoutElementType.Grow:
                    if (deltaSize > 0)
                        return true;
                    return false;
                case LayoutElementType.Resize:
                    return true;
                default:
                    throw new Exception("This type is not implemented!");
            }
        }
    }

    public static class LayoutCalculation
    {
        /// <summary>
        /// Returns new element objects, leaving the input list unchanged. Example: total 300, A
        /// desired 100 with max 120, B desired 100 with no max. The leftover of 100 splits 50/50,
        /// giving 150 and 150. A clamps to 120, leaving 30, which then goes only to B because A is
        /// full. The result is 120 and 180.
        /// </summary>
        public static List<LayoutElement> DoSizeCalc(double totalSize, List<LayoutElement> rawElements)
        {
            var remainingSize = 0.0;
            var elements = GetCopyAndCheckData(totalSize, rawElements, out remainingSize);
            foreach (var element in elements)
                element.FinalSize = element.DesiredSize;

            // Exact comparison: the loop runs until the clamped excess sums to zero or the
            // fallback branch sets zero.
            while (remainingSize != 0)
            {
                var percentWidthChanges = GetPercentWidthChanges(elements, remainingSize, true);
                if (percentWidthChanges == null)
                {
                    // When every eligible element is already at its limit, the space is spread
                    // once more, ignoring limits and without clamping. The loop then ends, so
                    // final sizes may pass their limits.
                    percentWidthChanges = GetPercentWidthChanges(elements, remainingSize, false);
                    if (percentWidthChanges != null)
                        remainingSize = AdjustOverflow(remainingSize, elements, percentWidthChanges, false);
                    remainingSize = 0;
                }
                else
                {
                    remainingSize = AdjustOverflow(remainingSize, elements, percentWidthChanges, true);
                }
            }

            return elements;
        }

        private static List<double> GetPercentWidthChanges(List<LayoutElement> elements, double deltaSize,
            bool respectOverflow)
        {
            var percentChanges = new List<double>();
            var totalSize = 0.0;
            Func<LayoutElement, bool> computeOverflow = null;
            // The sign of the change chooses which limit counts as full: growth skips elements at
            // max, and shrinking skips elements at min.
            if (deltaSize > 0)
                computeOverflow = c => c.IsFullMax;
            else
                computeOverflow = c => c.IsFullMin;

            for (var count = 0; count < elements.Count; count++)
                if (elements[count].IsResizeable(deltaSize) &&
                    (!respectOverflow || !computeOverflow(elements[count])))
                    totalSize += elements[count].DesiredSize;
            // Null means no element can take this change, either because none is resizable in this
            // direction or because all eligible desired sizes are zero.
            if (0 == totalSize)
                return null;

            // Each eligible element's share is its desired size over the eligible total, so the
            // shares sum to 1. Ineligible elements get 0.
            for (var count = 0; count < elements.Count; count++)
            {
                percentChanges.Add(0);
                if (elements[count].IsResizeable(deltaSize) &&
                    (!respectOverflow || !computeOverflow(elements[count])))
                    percentChanges[count] = elements[count].DesiredSize / totalSize;
            }

            return percentChanges;
        }

        /// <summary>
        /// Adds each element's share of the overflow. When respecting limits, it clamps every
        /// element, including unchanged ones, and returns the summed excess as the next leftover.
        /// </summary>
        private static double AdjustOverflow(double OverFlow, List<LayoutElement> elements, List<double> percentChanges,
            bool RespectOverflow)
        {
            var countOverFlow = 0.0;
            for (var count = 0; count < elements.Count; count++)
            {
                if (elements[count].IsResizeable(OverFlow) && percentChanges[count] > 0)
                    elements[count].FinalSize += percentChanges[count] * OverFlow;
                if (RespectOverflow)
                    countOverFlow += elements[count].ClearOverFlow();
            }

            return countOverFlow;
        }

        private static List<LayoutElement> GetCopyAndCheckData(double totalSize, List<LayoutElement> elements,
            out double AddSz)
        {
            // Starts at the total and subtracts each desired size, so a negative result means the
            // elements must shrink.
            AddSz = totalSize;
            var newElements = new List<LayoutElement>();
            var countResizableElements = 0.0;
            foreach (var element in elements)
            {
                newElements.Add(element.Clone());
                if (element.Type == LayoutElementType.Resize)
                    countResizableElements++;
                // A negative desired size throws, and zero is allowed.
                if (element.DesiredSize < 0)
                    throw new Exception("Initial Requested size must be > 0");
                AddSz = AddSz - element.DesiredSize;
                if (!double.IsNaN(element.MaxSize))
                {
                    if (element.Type == LayoutElementType.Fixed && element.DesiredSize > element.MaxSize)
                        throw new Exception(
                            "Invalid Input, Initial Reqested value of element is greater then the max!!");
                }

                if (!double.IsNaN(element.MinSize))
                {
                    if (element.Type == LayoutElementType.Fixed && element.DesiredSize < element.MinSize)
                        throw new Exception(
                            "Invalid Input, Intial Requested value of element is less then the min!!");
                }
            }

            // Needs at least one Resize element, otherwise nothing can take up the space left over.
            if (countResizableElements == 0)
                throw new Exception("Invalid Element List. It must contatin at least one resizable element");
            // Checked only after every element has been cloned and validated.
            if (totalSize <= 0)
                throw new Exception("Invalid Total Size: " + totalSize);

            return newElements;
        }
    }
}
