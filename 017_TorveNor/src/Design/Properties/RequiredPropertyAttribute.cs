/*
 * Rule that treats its property as required on every owner, so every empty value yields a fatal
 * issue with the given message.
 */
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties
{
    public class RequiredPropertyAttribute : AbstractPropertyRequiredAttribute
    {   
        public RequiredPropertyAttribute(string breakMessage) : base(breakMessage)
        {
        }

        public override bool IsRequired(object owner)
        {
            return true;
        }
    }
}
