/*
 * Names a default action button by category and name. ToString joins the two: Category "Docs" with
 * a blank Name gives "Docs.{No Action Selected}", and a blank Category gives just the name.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;

namespace Welnotec.Components.Page
{
    [Writable]
    public sealed class DefaultActionButtonInfo
    {
        [WritableValue]
        public string Category { get; set; }

        [WritableValue]
        public string Name { get; set; }

        public override string ToString()
        {
            return (string.IsNullOrWhiteSpace(Category) ? string.Empty : $"{Category}.") + (string.IsNullOrWhiteSpace(Name) ? "{No Action Selected}" : Name);
        }
    }
}
