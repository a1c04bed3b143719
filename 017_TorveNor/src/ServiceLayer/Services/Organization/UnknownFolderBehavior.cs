/*
 * Inherits every PersonFolderBehavior rule and action unchanged, adding nothing.
 */
using TorveNor;

namespace TorveNor.ServiceLayer.Services.Organization
{
    public class UnknownFolderBehavior : PersonFolderBehavior
    {
    }
}
