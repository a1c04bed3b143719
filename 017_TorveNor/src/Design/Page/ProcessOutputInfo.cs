/*
 * Plain settable holder of a name, an id and a template flag.
 */
namespace TorveNor.Design.Page
{
    public class ProcessOutputInfo
    {
        public bool IsTemplate { get; set; }
        public string TemplateOrHandlerId { get; set; }

        public string Name { get; set; }

    }
}
