/*
 * Keeps the four sides of a border in top, right, bottom, left order inside an array that may be
 * null, and a null array means no border at all, so every getter then returns SideBorder.Empty.
 * Any setter allocates the array on first use, leaving the other slots at their default SideBorder
 * value. Because the array is a reference, copies of a Border that already has one share it, and
 * setting a side through one copy shows up in the other.
 */
namespace CyroTec.HtmlToOpenXml
{
    internal struct Border
    {
        private SideBorder[] sides;

        /// <summary>
        /// An invalid side leaves the array null, so the result reads as empty rather than as four
        /// invalid sides.
        /// </summary>
        public Border(SideBorder all)
        {
            if (!all.IsValid)
            {
                sides = null;
            }
            else
            {
                sides = new SideBorder[] { all, all, all, all };   
            }
        }

        public Border(SideBorder top, SideBorder right, SideBorder bottom, SideBorder left)
        {
            sides = new SideBorder[] { top, right, bottom, left };
        }

        /// <summary>
        /// Allocates only when null, so earlier sides survive later setter calls.
        /// </summary>
        private void EnsureSides()
        {
            if (sides == null)
            {
                sides = new SideBorder[4];
            }
        }

        public SideBorder Bottom
        {
            get { return sides != null ? sides[2] : SideBorder.Empty; }
            set
            {
                EnsureSides();
                sides[2] = value;
            }
        }

        public SideBorder Left
        {
            get { return sides != null ? sides[3] : SideBorder.Empty; }
            set
            {
                EnsureSides();
                sides[3] = value;
            }
        }

        public SideBorder Top
        {
            get { return sides != null ? sides[0] : SideBorder.Empty; }
            set
            {
                EnsureSides();
                sides[0] = value;
            }
        }

        public SideBorder Right
        {
            get { return sides != null ? sides[1] : SideBorder.Empty; }
            set
            {
                EnsureSides();
                sides[1] = value;
            }
        }

        /// <summary>
        /// False with no array; otherwise every one of the four sides must be valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (sides != null)
                {
                    return Left.IsValid
                        && Right.IsValid
                        && Bottom.IsValid
                        && Top.IsValid;
                }
                return false;
            }
        }

        /// <summary>
        /// True with no array or when no side is valid, so a border with only some valid sides is
        /// neither valid nor empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (sides != null)
                {
                    return !Left.IsValid
                        && !Right.IsValid
                        && !Bottom.IsValid
                        && !Top.IsValid;
                }
                return true;
            }
        }
    }
}
