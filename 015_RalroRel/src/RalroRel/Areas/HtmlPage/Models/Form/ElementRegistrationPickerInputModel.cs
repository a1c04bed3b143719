/*
 * Holds an editing context id and a path, both null until set.
 */
namespace RalroRel.Areas.HtmlPage.Models.Form
{
    public class ElementRegistrationPickerInputModel
    {
        public string EditingContextId { get; set; }
        public string Path { get; set; }
    }
}
