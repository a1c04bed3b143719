/*
 * Text matching modes. Four match kinds each have a case-sensitive twin, and Description holds the
 * display text.
 */
using System.ComponentModel;

namespace TorveNor.Design.Report.InlineFields
{
    public enum MatchType
    {
        [Description("Starts With")]
        StartsWith,
        [Description("Contains")]
        Contains,
        [Description("Ends With")]
        EndsWith,
        [Description("Equals")]
        Equals,
        /// <summary>
        /// The case-sensitive twins start at value 4, so member n+4 pairs with member n; for
        /// example, StartsWith is 0 and StartsWithCaseSensitive is 4.
        /// </summary>
        [Description("Starts With (Case Sensitive)")]
        StartsWithCaseSensitive,
        [Description("Contains (Case Sensitive)")]
        ContainsCaseSensitive,
        [Description("Ends With (Case Sensitive)")]
        EndsWithCaseSensitive,
        [Description("Equals (Case Sensitive)")]
        EqualsCaseSensitive,
    }
}
