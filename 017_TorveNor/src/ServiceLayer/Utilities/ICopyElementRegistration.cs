
/*
 * An internal hook that copies by element id and template id.
 */
namespace TorveNor.ServiceLayer.Utilities
{
    internal interface ICopyElementRegistration
    {
        void Copy(string elementId, string templateId);
    }
}
