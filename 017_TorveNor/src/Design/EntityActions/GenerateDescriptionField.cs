/*
 * Choices for the description field; CustomLongDescription is the default value (0).
 */
using System.Xml.Serialization;


namespace TorveNor.Design.EntityActions
{
    public enum GenerateDescriptionField
    {
        CustomLongDescription,
        CustomShortDescription,
        EntityDescription
    }
}
