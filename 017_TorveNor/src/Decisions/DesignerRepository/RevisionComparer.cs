using System;
using System.Collections.Generic;

namespace Decisions.DesignerRepository
{
    //Simple string comparer for Resource RevisionIds produced by the RepositoryState class
    public class RevisionComparer:IComparer<string>
    {
        /// <summary>
        /// A null X is always less or equal, even when Y is also null; a null Y with non-null X is
        /// always greater.
        /// </summary>
        public static bool XLessOrEqualsY(string revisonX, string revisonY)
        {
            if (revisonX == null) // if x is null it means the resource doesn't exist, a null resource is ALWAYS less then or equal to any other resource that exists
                return true;

            if (revisonY == null) // if y is null it means the local resource is not in the repository, x is greater then y
                return false;

            int numX = 0;
            int numY = 0;

            // Revisions without the "R-" prefix count as zero, so "R-0" and any unprefixed string
            // compare as equal.
            if (revisonX.StartsWith("R-"))
                numX = Convert.ToInt32(revisonX.Remove(0, "R-".Length));

            if (revisonY.StartsWith("R-"))
                numY = Convert.ToInt32(revisonY.Remove(0, "R-".Length));

            return numX <= numY;
        }

        public static bool XEqualsY(string revisonX, string revisonY)
        {
            return new RevisionComparer().Compare(revisonX, revisonY) == 0;
        }

        public static bool XLessY(string revisonX, string revisonY)
        {
            // Relies on Compare returning exactly -1, which holds because Compare returns -1, 0, 1
            // or Int32.CompareTo.
            return new RevisionComparer().Compare(revisonX, revisonY) == -1;
        }

        //Compares two resources based on their RevisionId. Resources
        //that do not exist on the repository are always less than
        //resources that do exist on the repository.  Otherwise, resources
        //are compared by revision number.
        public int Compare(string resX, string resY)
        {
            if (resX == null && resY == null)
                return 0;

            if (resX == null && resY != null)
                return -1;

            if (resX != null && resY == null)
                return 1;

            int numX = 0;
            int numY = 0;

            // Convert.ToInt32 throws on a non-numeric or out-of-range suffix after "R-", e.g.
            // "R-abc".
            if (resX.StartsWith("R-"))
                numX = Convert.ToInt32(resX.Remove(0, "R-".Length));

            if (resY.StartsWith("R-"))
                numY = Convert.ToInt32(resY.Remove(0, "R-".Length));

            return numX.CompareTo(numY);
        }
    }
}
