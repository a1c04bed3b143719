/*
 * Three modes, numbered 0 to 2: select, enable all or disable all.
 */
namespace TorveNor.ServiceLayer.Services.Logging
{
    public enum ClientLogCategoriesSetType
    {

        Select,

        EnableAll,

        DisableAll
    } //enum ClientLogCategoriesSetType
}
