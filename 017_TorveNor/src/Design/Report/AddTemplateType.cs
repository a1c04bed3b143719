/*
 * Kinds of template item that can be added: text, field, image or spacer.
 */
namespace TorveNor.Design.Report
{
    public enum AddTemplateType
    {
        Text, Field, Image, Spacer
    }
}
