/*
 * Registers form elements of one element type through the base registration factory, with both its
 * boolean options set to false.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Form
{
    internal sealed class FormElementsFactory : BaseElementRegistrationFactory
    {
        public FormElementsFactory(ElementType elementType)
            : base(elementType, false, false)
        { }
    }
}
